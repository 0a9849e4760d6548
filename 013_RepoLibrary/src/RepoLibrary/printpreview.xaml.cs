/*
 * A preview window takes a paginated document as its DataContext and hands the print dialog to its
 * viewer. MyDocumentViewer sends the viewer's print command to that dialog's asynchronous print.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System;
using System.Windows.Xps.Packaging;
using System.IO;
using System.Windows.Xps.Serialization;
using System.Windows.Markup;
using File = System.IO.File;



namespace RepoLibrary
{
    /// <summary>
    /// Оболочка для предварительного просмотра вывода на печать (PrintPage в VisualPage)
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview(IDocumentPaginatorSource document, fmPrintDialog printDialog)
        {
            InitializeComponent();

            DataContext = document;
            // docview comes from the window markup, and the dialog must be set before the print
            // command runs.
            docview.PrintDialog = printDialog;
        }
    }

    public class MyDocumentViewer : DocumentViewer
    {
        /// <summary>
        /// Replaces the viewer's default printing. The command handler returns as soon as the
        /// awaited print yields.
        /// </summary>
        protected override async void OnPrintCommand()
        {
            await PrintDialog.DoPrintAsync();
        }

        public fmPrintDialog PrintDialog { get; set; }
    }


}
