/*
 * Writes visual pages to a PDF by way of XPS. Each page is moved from its current panel onto a new
 * canvas on a fixed page of a FixedDocument. The document is then written into an XPS package held
 * in a memory stream, and that stream is converted into the file. The finally block empties the
 * canvases, so the pages can take another parent even when writing or conversion throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using PdfSharp.Xps;
using RepoLibrary;

namespace XpsToPdf
{
    public static partial class PdfBuilder
    {
        /// <summary>
        /// Saves the pages as one PDF file (A4 pages, placed 20 units from the corner as in the
        /// preview): an XPS package in memory converted by XpsConverter. progress gets the percent of
        /// pages placed (0-100). The pages are taken off their fixed pages afterwards so they can be
        /// shown again.
        /// </summary>
        public static void Save(IList<VisualPage> pages, string fileName, IProgress<double> progress = null)
        {
            // The paginator's page size is portrait A4 in 96-per-inch units, while each fixed page
            // takes the width and height of its own page.
            Size size = new Size(794, 1122);
            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = size;
            List<Canvas> hosts = new List<Canvas>();
            try
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    VisualPage p = pages[i];
                    // A visual element can have only one parent, so the page is removed from its
                    // panel before it goes onto the canvas.
                    Panel parent = p.Parent as Panel;
                    if (parent != null)
                        parent.Children.Remove(p);
                    p.UpdateHandlers();
                    Canvas canvas = new Canvas();
                    canvas.Children.Add(p);
                    Canvas.SetLeft(p, 20);
                    Canvas.SetTop(p, 20);
                    hosts.Add(canvas);

                    FixedPage page = new FixedPage { Width = p.Width, Height = p.Height };
                    page.Children.Add(canvas);
                    PageContent content = new PageContent();
                    ((IAddChild)content).AddChild(page);
                    document.Pages.Add(content);
                    // Reports after each page: with four pages it gives 25, 50, 75 and 100.
                    progress?.Report(100.0 * (i + 1) / pages.Count);
                }
                using (MemoryStream xpsStream = new MemoryStream())
                {
                    // The package and the XPS document are disposed before conversion, so the XPS
                    // data in the stream is complete.
                    using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(xpsStream, FileMode.Create))
                    using (XpsDocument xps = new XpsDocument(package))
                    {
                        XpsDocument.CreateXpsDocumentWriter(xps).Write(document.DocumentPaginator);
                    }
                    using (FileStream pdfStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        XpsConverter.Convert(xpsStream, pdfStream, false);
                    }
                }
            }
            finally
            {
                foreach (Canvas canvas in hosts)
                    canvas.Children.Clear();
            }
        }
    }
}
