using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using RepoLibrary;

namespace XpsToPdf
{
    public static partial class PdfBuilder
    {
        /// <summary>
        /// Sends the pages to the queue as one XPS job with the given ticket. The pages are placed
        /// 20 units from the corner, as in the preview, and taken off their fixed pages afterwards
        /// so they can be shown again.
        /// </summary>
        public static void PrintToQueue(IList<VisualPage> pages, PrintQueue queue, PrintTicket ticket, PageOrientation orientation, string jobDescription)
        {
            Size size = orientation == PageOrientation.Landscape ? new Size(1122, 794) : new Size(794, 1122);
            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = size;
            List<Canvas> hosts = new List<Canvas>();
            foreach (VisualPage p in pages)
            {
                Panel parent = p.Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(p);
                Canvas canvas = new Canvas();
                canvas.Children.Add(p);
                Canvas.SetLeft(p, 20);
                Canvas.SetTop(p, 20);
                hosts.Add(canvas);

                FixedPage page = new FixedPage { Width = size.Width, Height = size.Height };
                page.Children.Add(canvas);
                page.Measure(size);
                page.Arrange(new Rect(size));
                PageContent content = new PageContent();
                ((IAddChild)content).AddChild(page);
                document.Pages.Add(content);
            }
            try
            {
                queue.CurrentJobSettings.Description = jobDescription;
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                writer.Write(document.DocumentPaginator, ticket);
            }
            finally
            {
                foreach (Canvas canvas in hosts)
                    canvas.Children.Clear();
            }
        }
    }
}
