using System;
using System.Windows;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// The document-creation dialog: the resolution (form) of the new declaration. DocumentCreationWorkflow asks
    /// through it (AskResolution); the ribbon's commands open it for a document made from a declaration (SetupSettings).
    /// </summary>
    public partial class NewDocumentCreatorWindow : Window
    {
        public NewDocumentCreatorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The declaration the new document is made from.
        /// </summary>
        public Guid SourceDocumentId { get; private set; }

        /// <summary>
        /// The kind of the new document ("DT85", "DT45").
        /// </summary>
        public string DocumentKind { get; private set; }

        /// <summary>
        /// The resolution chosen; null until the dialog is confirmed.
        /// </summary>
        public DtResolution? Resolution { get; private set; }

        public void SetupSettings(Guid sourceDocumentId, string documentKind)
        {
            SourceDocumentId = sourceDocumentId;
            DocumentKind = documentKind;
            Title = "Создание документа " + documentKind;
        }

        /// <summary>
        /// Shows the dialog over the owner: the resolution chosen, null when it was cancelled.
        /// </summary>
        public static DtResolution? AskResolution(Window owner)
        {
            var window = new NewDocumentCreatorWindow { Owner = owner };
            return window.ShowDialog() == true ? window.Resolution : null;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            Resolution = rbResolution1.IsChecked == true ? DtResolution.V1 : DtResolution.V2;
            DialogResult = true;
        }
    }
}
