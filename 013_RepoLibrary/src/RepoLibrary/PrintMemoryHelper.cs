/*
 * Frees the memory held by preview pages and fixed documents. Cleanup clears the Tag of each
 * page's text blocks and lines, clears bindings, disposes the page, empties its children and
 * finally empties the list. It then clears the TextTrimmer caches, resets a private static field
 * inside the WPF assembly and forces full garbage collections. ClearFixedDocument only empties the
 * children of each fixed page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using Printing.Optimization;

namespace RepoLibrary
{
    public static class PrintMemoryHelper
    {
        public static void Cleanup(IList<VisualPage> pages)
        {
            if (pages != null)
            {
                foreach (VisualPage item in pages)
                {
                    // ToList takes a snapshot, so the loop does not walk the live child
                    // collection.
                    foreach (UIElement x in item.Children.OfType<UIElement>().ToList())
                    {
                        var textblock = x as TextBlock;

                        if (textblock != null)
                        {
                            textblock.Tag = null;
                            continue;
                        }

                        var line = x as Line;

                        if (line != null)
                            line.Tag = null;
                    }

                    // clear data binding
                    BindingOperations.ClearAllBindings(item);

                    item.Dispose();

                    item.Children.Clear();
                }

                pages.Clear();
            }

            TextTrimmer.ClearCaches();

            var internalType = typeof(TextElement)
                .Assembly.GetType("MS.Internal.Utility.SerializableObjectContext");
            // The type and the field are looked up by name, and if either is not found the
            // null-conditional calls make this step do nothing.
            var fieldInfo = internalType?.GetField(
                "_recycableSerializableObjectContexts",
                BindingFlags.NonPublic | BindingFlags.Static);
            fieldInfo?.SetValue(null, null);

            // The compaction setting applies to the next blocking full collection. The second
            // collection, after finalizers have run, reclaims objects those finalizers released.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
            GC.WaitForPendingFinalizers();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
        }

        public static void ClearFixedDocument(FixedDocument doc)
        {
            if (doc == null)
                return;

            foreach (PageContent p in doc.Pages)
            {
                // Pages whose Child is null are skipped.
                FixedPage page = p.Child;

                if (page != null)
                    page.Children.Clear();
            }
        }

    }
}
