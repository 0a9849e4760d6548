/*
 * Edit dialog for a payment kind record. The SaveObject constructor binds the Code and Name
 * editors to the matching properties of the passed record, so the dialog shows and edits that
 * object. The button closes it with a true result.
 */
using BaseDict;
using Sector.Core;
using System.Windows;
using System.Windows.Data;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPaymentKind.xaml
    /// </summary>
    public partial class DlgPaymentKind : BaseDlgEdit
    {
        public DlgPaymentKind() 
            : base()
        {
            InitializeComponent();
        }

        public DlgPaymentKind(SaveObject aRec) 
            : base(aRec)
        {
            InitializeComponent();

            // The binding has only a path and a source, so the editor uses its default binding
            // mode.
            Binding b = new Binding("Code") {Source = aRec};
            eCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Name") {Source = aRec};
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
