/*
 * An edit dialog for a record with a code and a name. The two-argument constructor binds both
 * editors directly to the passed record, so edits land on it as the user types, and the OK handler
 * only closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BaseDict;
using DevExpress.Xpf.Editors;
using Sector.Core;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPackageTypeCode.xaml
    /// </summary>
    public partial class DlgPackageTypeCode : BaseDict.BaseDlgEdit
    {
        public DlgPackageTypeCode()
        {
            InitializeComponent();
        }

        public DlgPackageTypeCode(SaveObject aRec) : base(aRec)
        {
            InitializeComponent();
            // The record itself is the binding source, so no copy is made and cancelling leaves
            // whatever was typed on the record.
            eCode.SetBinding(BaseEdit.EditValueProperty, new Binding("Code") { Source = aRec });
            eName.SetBinding(BaseEdit.EditValueProperty, new Binding("Name") { Source = aRec });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult to true closes it and
            // makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
