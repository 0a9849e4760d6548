/*
 * Dialog that shows the documents related to a given id as a tree and reports which one the user
 * picked. The constructor that takes an id loads all three document tables through
 * RelatedDocuments and binds the top level of the tree. The caller reads SelectedDocument after
 * Open has set DialogResult to true; Cancel sets it to false.
 */
using System;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Sector.Core;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Interaction logic for RelatedDocumentsTree.xaml
    /// </summary>
    public partial class RelatedDocumentsTree : Window
    {
        /// <summary>
        /// Parameterless form: the tree stays without items.
        /// </summary>
        public RelatedDocumentsTree()
        {
            InitializeComponent();
        }

        public RelatedDocumentsTree(Guid gtdID)
        {
            InitializeComponent();

            RelatedDocuments documents = new RelatedDocuments();
            this.treeRelatedDocuments.ItemsSource = documents.GetRelatedDocuments(gtdID);
        }

        public RelatedDocumentInfo SelectedDocument
        {
            get
            {
                // Null when nothing is selected or the selected item is not a RelatedDocumentInfo.
                return this.treeRelatedDocuments.SelectedItem as RelatedDocumentInfo;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }

    public class RelatedDocumentInfo
    {
        public Guid ID { get; set; }
        public int Owner { get; set; }
        public Guid OwnerID { get; set; }

        public string Name { get; set; }
        public string Comment { get; set; }
        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// Display label for DocumentType; any type not listed gives an empty string.
        /// </summary>
        public string DocumentTypeName
        {
            get 
            {
                switch (DocumentType)
                {
                    case DocumentType.DTS:
                        return "ДТС";
                    case DocumentType.GTD:
                        return "ГТД";
                    case DocumentType.KDT:
                        return "КТД";
                    case DocumentType.KTS:
                        return "КТС";
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Child documents, set by GetRelatedDocuments; null until that runs.
        /// </summary>
        public BindingList<RelatedDocumentInfo> Next { get; set; }
    }
}
