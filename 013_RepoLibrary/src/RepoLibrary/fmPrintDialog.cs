/*
 * Runs a print window: callers add PrintDocument objects, copy entries (Examples) and optional
 * other documents, and the window shows their pages as a tree the user can check. Preview collects
 * the checked pages, wraps them in a FixedDocument for PrintPreview, and detaches them again when
 * the preview closes. Printing raises the cancellable OnPrintStart, asks the user for a printer,
 * and may clone each checked page once per checked example after rewriting the documents' system
 * tags. It may also regroup pages by Tag, then sends main and additional pages in orientation
 * batches to PdfBuilder.PrintToQueue. When printing ends, OnPrintComplete sets IsPrintComplete and
 * the window closes.
 */
namespace RepoLibrary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Printing;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Xps.Packaging;
    using XpsToPdf;


    public partial class fmPrintDialog : Window
    {
        /// <summary>
        /// Holds the preview document only while PrintPreview is open; DoPreview's finally block
        /// frees it and sets it back to null.
        /// </summary>
        private FixedDocument document;
        /// <summary>
        /// Static, so every instance shares one value; CloneVisualPage reads it to decide whether
        /// TextBlock text goes through the 1251 code page.
        /// </summary>
        public static ulong PageIndex = 0;
        /// <summary>
        /// Written by GetOtherDocumentsPages for each checked other document, so it reflects the
        /// last checked one; it keeps its old value when none is checked.
        /// </summary>
        public bool isbuhreport;

        public fmPrintDialog()
        {
            InitializeComponent();

            // The handler is attached right after the list is created, so every later AddDocument
            // call rebuilds the page tree.
            this.Examples = new List<ExampleInfo>();
            this.Documents = new BindingList<PrintDocument>();
            this.Documents.ListChanged += Documents_ListChanged;
            this.lbExamples.ItemsSource = this.Examples;
            this.document = null;

            // The other-documents panel stays hidden until AddOtherDocument adds the first item.
            this.OtherDocumentsVisible(false);


           IsPrintComplete=false;
            // The window subscribes to its own event, so IsPrintComplete turns true only once
            // DoPrintAsync reaches the end of a print run; a cancelled or aborted run leaves it
            // false.
            OnPrintComplete += FmPrintDialog_OnPrintComplete;
        }

        private void FmPrintDialog_OnPrintComplete(object sender, EventArgs e)
        {
            IsPrintComplete = true;
        }

        public event EventHandler OnPrintComplete;

        public event PrintStartEventHandler OnPrintStart;


        private void Documents_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only adding or deleting an item rebuilds the tree; a reset or a change to an item's
            // properties leaves the tree as it is.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                this.FillTreeDocuments();
        }


        /// <summary>
        ///     Список  экземпляров документов для печати
        /// </summary>
        public List<ExampleInfo> Examples { get; private set; }

        /// <summary>
        ///     Список печатных документов
        /// </summary>
        public BindingList<PrintDocument> Documents { get; private set; }

        public bool IsPrintComplete { get; set; }


        /// <summary>
        ///     Добавляет экземпляр документа для печати
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="title">Заголовок</param>
        /// <param name="isChecked"></param>
        public void AddExample(string name, string title, bool isChecked)
        {
            // Each call appends a new entry, even when one with the same name already exists, and
            // each checked entry yields one more copy of every selected page when printing.
            ExampleInfo eInfo = new ExampleInfo();
            eInfo.Name = name;
            eInfo.Title =  title;
            eInfo.IsChecked = isChecked;
            this.Examples.Add(eInfo);
        }


        /// <summary>
        ///     Добавляет печатный документ
        /// </summary>
        /// <param name="document">Печатный документ</param>
        public void AddDocument(PrintDocument document)
        {
            this.Documents.Add(document);
        }


        /// <summary>
        ///     Возвращает список документов и их страниц для печати
        /// </summary>
        public TreeView Tree
        {
            get { return this.tvDocuments; }
        }


        /// <summary>
        ///     Заполняет дерево документов
        /// </summary>
        private void FillTreeDocuments()
        {
            // The tree is rebuilt from scratch, so the old nodes and their check marks are thrown
            // away.
            this.tvDocuments.Items.Clear();

            // Holds the previous print-template name, so a name with "#" is numbered by its run of
            // pages. Example: a template named "Page #" with three pages gives "Page 1", "Page 2",
            // "Page 3".
            string lastName = ""; // для кода печати #
            for (int i = 0; i < this.Documents.Count; i++)
            {
                PrintTreeViewItem docNode = new PrintTreeViewItem(this.Documents[i].DocumentName, "", null);
                docNode.Data = this.Documents[i];
                this.tvDocuments.Items.Add(docNode);

                // countPages resets for each document but lastName does not. So if a document's
                // first template has the same name as the previous document's last one, numbering
                // starts at 2.
                int countPages = 0;
                for (int j = 0; j < this.Documents[i].VisualTemplates.Count; j++)
                {
                    for (int k = 0; k < this.Documents[i].VisualTemplates[j].Pages.Count; k++)
                    {
                        PrintTreeViewItem page;
                        if (this.Documents[i].VisualTemplates[j].PrintTemplate == null)
                        {
                            // Листов нет - добавляем признак в конец
                            page = new PrintTreeViewItem(this.Documents[i].VisualTemplates[j].Name + " " + (k + 1), "",
                                docNode);
                        }
                        else
                        {
                            // есть имя - полюбому добавляем счетчк к имени
                            string currName = this.Documents[i].VisualTemplates[j].PrintTemplate.Name;

                            if (currName == lastName)
                            {
                                countPages++;
                            }
                            else
                            {
                                countPages = 0;
                            }

                            lastName = currName;

                            // A null or empty name skips the "#" replacement, and every "#" in the
                            // name gets the same number.
                            if (!string.IsNullOrEmpty(currName))
                            {
                                currName = currName.Replace("#", (countPages + 1).ToString());
                            }

                            page = new PrintTreeViewItem(currName, "", docNode);
                        }

                        page.Data = this.Documents[i].VisualTemplates[j].Pages[k];
                        docNode.Items.Add(page);
                    }
                }


                // Each document node is expanded so its pages show without a click.
                docNode.IsExpanded = true;
            }
        }


        /// <summary>
        ///     Возвращает список выбраных страниц
        /// </summary>
        /// <returns></returns>
        private List<VisualPage> GetSelectedPages()
        {
            List<VisualPage> pages = new List<VisualPage>();
            foreach (PrintTreeViewItem itemDoc in this.tvDocuments.Items)
            {
                foreach (PrintTreeViewItem item in itemDoc.Items)
                {
                    // Only second-level nodes whose Data is a VisualPage count, and pages come
                    // back in tree order.
                    if (item.Data is VisualPage && item.IsChecked)
                        pages.Add((VisualPage)item.Data);
                }
            }

            return pages;
        }


        /// <summary>
        ///     Возвращает FixedDocument для печати
        /// </summary>
        public FixedDocument GetFixedDocumet(List<VisualPage> pages, bool clonePages)
        {
            FixedDocument document = new FixedDocument();
            // Sets the paginator page size; each FixedPage still takes its own width and height
            // from its VisualPage.
            document.DocumentPaginator.PageSize = new Size(794, 1122);


            foreach (VisualPage p in pages)
            {
                // Each page is placed at offset 20,20 inside its Canvas.
                double left = 20;
                double top = 20;

                FixedPage page = new FixedPage();
                page.Width = p.Width;
                page.Height = p.Height;

                Canvas canvas = new Canvas();
                VisualPage vp;
                if (clonePages)
                {
                    // With cloning, the source page stays in its current parent and a null clone
                    // aborts the whole build.
                    vp = this.CloneVisualPage(p);
                    if (vp == null)
                        throw new Exception("GetFixedDocument: Невозможно клонировать страницу");
                }
                else
                {
                    vp = p;
                    // Without cloning, the original VisualPage is put on the Canvas. A WPF element
                    // can have only one visual parent, so FreeDocument must later clear these
                    // canvases before the pages can be placed anywhere else.
                    p.UpdateHandlers();
                }

                canvas.Children.Add(vp);
                Canvas.SetLeft(vp, left);
                Canvas.SetTop(vp, top);
                page.Children.Add(canvas);

                // A FixedPage can only enter a FixedDocument through a PageContent, which is added
                // via IAddChild.
                PageContent content = new PageContent();
                (content as IAddChild).AddChild(page);
                document.Pages.Add(content);
            }


            return document;
        }

        /// <summary>
        ///     Клонирует страницу
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private VisualPage CloneVisualPage(VisualPage page)
        {
            // The XAML route serializes the page and parses it back, so it yields a separate
            // element tree. The result is null when the parsed root is not a VisualPage.
            if (page.IsXamlClone)
            {
                string xaml = System.Windows.Markup.XamlWriter.Save(page);

                VisualPage p;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                {
                    p = System.Windows.Markup.XamlReader.Load(stream) as VisualPage;
                }
                return p;
            }
            else
            {
                // The manual route copies the page fields and only its Line and TextBlock
                // children; children of any other type are not carried over.
                VisualPage newPage = new VisualPage(null, false);
                newPage.PrintPage = page.PrintPage;
                newPage.GlobalNum = page.GlobalNum;
                newPage.LocalNum = page.LocalNum;
                newPage.Tag = page.Tag;
                for (int i = 0; i < page.Children.Count; i++)
                {
                    if (page.Children[i] as Line != null)
                    {
                        Line line = (Line)page.Children[i];
                        Line newLine = new Line();
                        newLine.Tag = line.Tag;
                        // Clones always get a black stroke, whatever brush the source line used.
                        newLine.Stroke = Brushes.Black;
                        newLine.StrokeThickness = line.StrokeThickness;
                        newLine.X1 = line.X1;
                        newLine.Y1 = line.Y1;
                        newLine.X2 = line.X2;
                        newLine.Y2 = line.Y2;
                        newLine.StrokeDashArray = line.StrokeDashArray;
                        newPage.Children.Add(newLine);
                    }
                    else if (page.Children[i] as TextBlock != null)
                    {
                        TextBlock tb = (TextBlock)page.Children[i];

                        TextBlock newTB = new TextBlock();
                        newTB.Tag = tb.Tag;
                        newTB.TextAlignment = tb.TextAlignment;
                        newTB.TextWrapping = tb.TextWrapping;
                        newTB.Width = tb.Width;
                        newTB.Height = tb.Height;
                        newTB.Text = tb.Text;
                        newTB.FontFamily = tb.FontFamily;
                        newTB.FontSize = tb.FontSize;
                        newTB.FontStyle = tb.FontStyle;
                        newTB.FontWeight = tb.FontWeight;
                        newTB.RenderTransform = tb.RenderTransform;
                        newPage.Children.Add(newTB);

                        // TextBlocks are positioned through InkCanvas attached Left/Top values,
                        // which are read from the source and set on the copy.
                        double left = (double)tb.GetValue(InkCanvas.LeftProperty);
                        double top = (double)tb.GetValue(InkCanvas.TopProperty);


                        newTB.SetValue(InkCanvas.LeftProperty, left);
                        newTB.SetValue(InkCanvas.TopProperty, top);

                        // Runs only when the static VisualPage.PrintExamples is above 6 and
                        // PageIndex is a nonzero even number. The text is converted to the 1251
                        // code page and back, so characters it can't represent become the
                        // encoding's fallback character. The result is written to both the copy
                        // and the source TextBlock, so the source page changes too.
                        if (VisualPage.PrintExamples > 6 && PageIndex != 0 && PageIndex % 2 == 0)
                        {
                            Encoding enc1251 = Encoding.GetEncoding(1251);
                            byte[] enc1251Bytes = Encoding.Convert(Encoding.Unicode, enc1251, Encoding.Unicode.GetBytes(newTB.Text));
                            string unicodeRussian = enc1251.GetString(enc1251Bytes);
                            newTB.Text = unicodeRussian;
                            tb.Text = unicodeRussian;
                        }


                    }
                }

                return newPage;
            }
        }




        public bool IsStatementDT { get; set; }


        /// <summary>
        ///     Производит вывод данных на печать
        /// </summary>
        public async Task DoPrintAsync()
        {
            // Returning here skips OnPrintComplete and leaves the window open.
            if (Documents == null)
            {
                return;
            }

            // A subscriber can set Cancel to stop before the printer dialog is shown.
            if (OnPrintStart != null)
            {
                PrintStartEventArgs e = new PrintStartEventArgs();
                OnPrintStart(this, e);
                if (e.Cancel)
                    return;
            }

            // Landscape is chosen only when every document has non-null templates that are all
            // album-oriented; an empty Documents list also yields landscape. Only this orientation
            // is copied onto the dialog's ticket later.
            PrintTicket printTicket = new PrintTicket()
            {
                PageOrientation = this.Documents.All(x => x.VisualTemplates?.All(z => z.IsAlbumOrientation) == true) ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait,
                PageMediaSize = Const.A4PaperSize
            };

            PrintDialog dlgPrint = new PrintDialog();


            // Closing or cancelling the system dialog ends the run without raising
            // OnPrintComplete.
            if (dlgPrint.ShowDialog() != true) return;

            using (PrintServer srv = new PrintServer())
            {
                // The dialog's queue is swapped for the same-named queue from a local PrintServer,
                // and if no name matches the dialog's own queue is kept. All printing happens
                // inside this using block, so the server is still open while jobs are sent.
                foreach (PrintQueue q in srv.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                {
                    if (q.Name == dlgPrint.PrintQueue.Name)
                    {
                        dlgPrint.PrintQueue = q;
                        break;
                    }
                }

                // Overrides whatever orientation the user picked in the dialog.
                if (dlgPrint.PrintTicket.PageOrientation != printTicket.PageOrientation)
                {
                    dlgPrint.PrintTicket.PageOrientation = printTicket.PageOrientation;
                }

                List<VisualPage> pages = new List<VisualPage>();
                List<VisualPage> plist = this.GetSelectedPages();

                List<VisualPage> additionalPages = this.GetOtherDocumentsPages();
                // When examples exist, each selected page yields one clone per checked example,
                // ordered page first. Example: 2 pages and 3 checked examples give 6 pages, namely
                // page 1 three times, then page 2 three times. If examples exist but none is
                // checked, no main pages are printed.
                if (Examples.Any())
                {
                    foreach (VisualPage item in plist)
                    {
                        foreach (ExampleInfo eInfo in this.Examples.Where(e => e.IsChecked))
                        {
                            foreach (PrintDocument d in Documents)
                            {
                                d.ExampleTitle = eInfo.Title;
                                // Tags are rewritten on all documents before cloning, so each
                                // clone captures that example's title. The flag is true when the
                                // example's name matches "экземпляр №3", ignoring case.
                                d.ReplaceSysTags(eInfo.Name.ToLower()== "экземпляр №3".ToLower(),false);
                            }

                            // Clones are used because the same source page is printed several
                            // times with different text.
                            VisualPage _page = this.CloneVisualPage(item);
                            
                            pages.Add(_page);
                        }
                    }
                }
                else
                {
                    pages.AddRange(plist);
                }

                // In statement mode, pages are sorted by their Tag string. Pages with a null or
                // unknown Tag are dropped, and the other-document pages collected above are
                // replaced by the "IsDop" pages followed by the "IsOborotka" pages.
                if (IsStatementDT)
                {
                    List<VisualPage> mainList = new List<VisualPage>();
                    List<VisualPage> additionalList = new List<VisualPage>();
                    List<VisualPage> oborotkaList = new List<VisualPage>();

                    foreach (VisualPage item in pages)
                    {
                        string val = item.Tag as string;
                        if (val == null)
                        {
                            continue;
                        }

                        switch (val)
                        {
                            case "IsMain":
                                mainList.Add(item);
                                break;
                            case "IsDop":
                                additionalList.Add(item);
                                break;
                            case "IsOborotka":
                                oborotkaList.Add(item);
                                break;
                        }
                    }

                    pages.Clear();
                    pages.AddRange(mainList);

                    additionalPages.Clear();
                    additionalPages.AddRange(additionalList);
                    additionalPages.AddRange(oborotkaList);
                }

                

                // Main pages are printed first as one group, then the additional pages as a second
                // group with their own job descriptions.
                if (pages.Any())
                {
                    await PrintPagesByOrientationAsync(pages, dlgPrint, "Report@Sector-3");
                }

                if (additionalPages.Any())
                {
                    await PrintPagesByOrientationAsync(additionalPages, dlgPrint, "Report@Sector-3 (additional)");
                }
            }

            // Raised only after both groups have been sent; the window then closes itself.
            OnPrintComplete?.Invoke(this, EventArgs.Empty);
            this.Close();
        }

        /// <summary>
        /// Splits pages into landscape and portrait by their own size, sends landscape first and
        /// portrait second, then puts back the ticket orientation it found.
        /// </summary>
        private static async Task PrintPagesByOrientationAsync(IList<VisualPage> pages, PrintDialog printDialog, string baseJobDescription)
        {
            if (pages == null || pages.Count == 0)
            {
                return;
            }

            List<VisualPage> portrait = new List<VisualPage>(pages.Count);
            List<VisualPage> landscape = new List<VisualPage>(pages.Count);
            foreach (VisualPage page in pages)
            {
                // A page counts as landscape only when it is strictly wider than tall; square
                // pages go with portrait.
                if (page.Width > page.Height)
                {
                    landscape.Add(page);
                }
                else
                {
                    portrait.Add(page);
                }
            }
        
            // Saved so the ProcessBatch calls, which overwrite the shared ticket, don't leave the
            // dialog's orientation changed.
            System.Nullable<System.Printing.PageOrientation> originalOrientation = printDialog.PrintTicket.PageOrientation;

            await ProcessBatch(landscape, System.Printing.PageOrientation.Landscape, "landscape");
            await ProcessBatch(portrait, System.Printing.PageOrientation.Portrait, "portrait");

            printDialog.PrintTicket.PageOrientation = originalOrientation;
            
            // Runs synchronously and returns a completed task, so each batch is fully handed to
            // PdfBuilder before the next one starts.
            Task ProcessBatch(IList<VisualPage> batch, System.Printing.PageOrientation orientation, string descrSuffix)
            {
                if (batch.Count == 0)
                {
                    return Task.CompletedTask;
                }

                printDialog.PrintTicket.PageOrientation = orientation;

                // Example: base "X" with 3 landscape pages gives "X (landscape: 3)".
                string jobDescription = $"{baseJobDescription} ({descrSuffix}: {batch.Count})"; 

                PdfBuilder.PrintToQueue(batch, printDialog.PrintQueue, printDialog.PrintTicket, orientation, jobDescription);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        ///     Производит предпросмотр данных на печать
        /// </summary>
        /// <param name="owner">Родительское окно</param>
        public void DoPreview(Window owner, List<VisualPage> plist)
        {
            // Подготавливаем обработчики и контекстное меню для страниц
            foreach (VisualPage p in plist)
            {
                // Context menus are prepared on every passed page before the empty-list check
                // below.
                p.FillContextMenu();
            }

            // Preview rewrites the system tags only for the first example's title, and passes the
            // second flag as true, unlike printing.
            if (this.Examples.Count > 0)
            {
                foreach (PrintDocument d in Documents)
                {
                    d.ExampleTitle = this.Examples[0].Title;
                    d.ReplaceSysTags(false,true);
                }



            }

            if (plist == null || plist.Count == 0)
            {
                return;
            }

            // формируем документ для печати
            this.document = this.GetFixedDocumet(plist, false);

            // The preview is modal; the finally block detaches the pages even if the preview
            // throws, so the original VisualPages lose their Canvas parent again.
            try
            {
                PrintPreview preview = new PrintPreview(this.document, this);
                preview.Owner = owner;
                preview.WindowState = WindowState.Maximized;
                preview.ShowDialog();
            }
            finally
            {
                if (this.document != null)
                    FreeDocument(this.document);
                this.document = null;
            }
        }


        /// <summary>
        /// async void: exceptions from DoPrintAsync are caught here and shown in a message box
        /// instead of escaping the event handler.
        /// </summary>
        private async void bPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var sw = Stopwatch.StartNew();

                await this.DoPrintAsync();

                // Writes the total print time to the console; the user is not shown it.
                Console.WriteLine(sw.Elapsed);
            }
            catch (Exception exp)
            {
                MessageBox.Show($"Во время печати произошла ошибка: \"{GetFullErrorMessage(exp)}\"");
            }
        }

        /// <summary>
        /// Walks the InnerException chain from the outer exception inward. Example:
        /// "[InvalidOperationException] outer &lt;- [IOException] inner".
        /// </summary>
        private static string GetFullErrorMessage(Exception exp)
        {
            StringBuilder sb = new StringBuilder();

            for (; exp != null; exp = exp.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" <- ");
                }
                
                sb.Append("[").Append(exp.GetType().Name).Append("] ").Append(exp.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Empties the first child of each FixedPage, whether a Canvas or an InkCanvas, so the
        /// pages placed there are no longer its children.
        /// </summary>
        private void FreeDocument(FixedDocument document)
        {
            for (int i = 0; i < document.Pages.Count; i++)
            {
                if (document.Pages[i] != null)
                {
                    if (document.Pages[i].Child != null)
                    {
                        if (document.Pages[i].Child.Children.Count > 0)
                        {
                            if (document.Pages[i].Child.Children[0] is Canvas)
                            {
                                (document.Pages[i].Child.Children[0] as Canvas).Children.Clear();
                            }
                            else if (document.Pages[i].Child.Children[0] is InkCanvas)
                            {
                                (document.Pages[i].Child.Children[0] as InkCanvas).Children.Clear();
                            }
                        }
                    }
                }
            }
        }

        private void bPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Preview shows the checked document pages followed by the pages of checked other
                // documents.
                List<VisualPage> lvp = this.GetSelectedPages();
                var otherDocumentsPages = this.GetOtherDocumentsPages();
                if (otherDocumentsPages.Count > 0) lvp.AddRange(otherDocumentsPages);
                this.DoPreview(this, lvp);

            }
            catch (Exception exp)
            {
                MessageBox.Show("Во время печати произошла ошибка: \"" + GetFullErrorMessage(exp) + "\"");
            }
        }


        /// <summary>
        /// Добавляет другой документ на печать
        /// </summary>
        /// <param name="otherDocument">Документ</param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="isChecked"></param>
        public void AddOtherDocument(IOtherDocument otherDocument, string name, string description, bool isChecked = false)
        {


            // The first added item makes the other-documents panel visible.
            if (this.tvOtherDocuments.Items.Count == 0)
                this.OtherDocumentsVisible(true);

            PrintTreeViewItem docNode = new PrintTreeViewItem(name, description, null);
            docNode.IsChecked = isChecked;
            // Keeps the initial check state so Examples_cheched can restore it when the №3 copy is
            // checked again.
            docNode.def_ischecked = isChecked;
            docNode.Data = otherDocument;
            
            // Only items whose runtime type name matches this string get the extra Checked
            // handler.
            if (otherDocument.GetType().ToString().Equals("BrokerDataClasses.BuhReport"))
              docNode.checkBox.Checked += checkBox_Checked;

            

            this.tvOtherDocuments.Items.Add(docNode);
        }

         void  checkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the first document node's checkbox to true and then to false, so it always ends
            // up unchecked.
            PrintTreeViewItem checkbox = this.tvDocuments.Items.Count > 0 ? this.tvDocuments.Items[0] as PrintTreeViewItem : null;
            if (checkbox != null)
            {
                checkbox.checkBox.IsChecked = true;
                checkbox.checkBox.IsChecked = false;
            }

        }
        /// <summary>
        /// Возвращает список выбраных страниц другого докуменита
        /// </summary>
        /// <returns></returns>
        private List<VisualPage> GetOtherDocumentsPages()
        {
            List<VisualPage> pages = new List<VisualPage>();
            foreach (PrintTreeViewItem item in this.tvOtherDocuments.Items)
            {
                if (item.IsChecked)
                {
                    IOtherDocument doc = item.Data as IOtherDocument;
                    // Each checked item overwrites the flag, so after the loop it describes the
                    // last checked item.
                    isbuhreport = item.Data.GetType().ToString().Equals("BrokerDataClasses.BuhReport");
                    foreach (VisualTemplate vt in doc.GetDocument().VisualTemplates)
                    {
                        foreach (VisualPage page in vt.Pages)
                        {
                            pages.Add(page);
                        }
                    }
                }
            }
            return pages;
        }

        private void OtherDocumentsVisible(bool isVisible)
        {
            if (isVisible)
            {
                // A wider right margin leaves room for the other-documents tree beside the page
                // tree and example list.
                this.tvDocuments.Margin = new Thickness(16, 122, 451, 126);
                lbExamples.Margin = new Thickness(16, 0, 451, 12);
                this.txtOtherDocuments.Visibility = Visibility.Visible;
                this.tvOtherDocuments.Visibility = Visibility.Visible;
            }
            else
            {
                this.tvDocuments.Margin = new Thickness(16, 122, 156, 126);
                lbExamples.Margin = new Thickness(16, 0, 156, 12);
                this.txtOtherDocuments.Visibility = Visibility.Collapsed;
                this.tvOtherDocuments.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        ///  Отмечает документы при выкрытии чекбосса с - № экземпляра
        /// </summary>
        private void Examples_cheched(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            // Only checkboxes whose string content contains "№3" have any effect; the handler
            // reads the box's current state, so it covers both checking and unchecking.
            if ((chk?.Content is string @string) && @string.Contains("№3"))
            {
                foreach (PrintTreeViewItem item in this.tvOtherDocuments.Items)
                {
                    if (item.Data.GetType().ToString().Equals("BrokerDataClasses.PrintGtd_DeclarantInfo"))
                    {
                        // Unchecking always clears the matching items, while checking restores
                        // only those first added as checked.
                        if (chk.IsChecked != true)
                        {
                            item.IsChecked = false;
                        }
                        else
                        {
                            if (item.def_ischecked)
                                item.IsChecked = true;
                        }
                    }
                }

            }

        }

       
    }
}
