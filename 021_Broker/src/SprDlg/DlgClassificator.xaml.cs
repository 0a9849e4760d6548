/*
 * Dialog for editing a record's name and code: the constructor binds the two DevExpress editors to
 * the record's Name and Code properties, so typing writes straight into the record, and the OK
 * handler only closes the dialog with a true result once both fields hold text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Broker;
using Sector.Core;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker.SprDlg
{
    /// <summary>
    /// Interaction logic for DlgClassificator.xaml
    /// </summary>
    public partial class DlgClassificator : BaseDict.BaseDlgEdit
    {
        public DlgClassificator()
        {
            InitializeComponent();
        }

        public DlgClassificator(Sector.Core.SaveObject aRec)
            : base(aRec)
        {
            InitializeComponent();
            Binding b = new Binding("Name");
            b.Source = aRec;
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            b = new Binding("Code");
            b.Source = aRec;
            eCode2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The name only has to be non-empty, but the code is trimmed first, so a code of
            // spaces alone is rejected while a name of spaces passes; in every failing case focus
            // returns to the name editor.
            if (string.IsNullOrEmpty(eName.Text) || eCode2.Text.Trim() == "")
            {
                MessageBox.Show("Введите код и признак!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                eName.Focus();
                return;
            }
            DialogResult = true;
        }

    }
}
