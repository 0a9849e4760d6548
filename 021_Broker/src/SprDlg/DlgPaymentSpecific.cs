/*
 * Edit dialog for a payment-specific record. It binds Code and Name to text editors and Payable to
 * a check box, all on the record passed to the constructor. The button closes the dialog with a
 * true result, which callers such as DoEditForm receive from ShowDialog.
 */
using BaseDict;
using Sector.Core;
using System.Windows;
using System.Windows.Data;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPaymentSpecific.xaml
    /// </summary>
    public partial class DlgPaymentSpecific : BaseDlgEdit
    {
        public DlgPaymentSpecific() 
            : base()
        {
            InitializeComponent();
        }

        public DlgPaymentSpecific(SaveObject aRec) 
            : base(aRec)
        {
            InitializeComponent();

            Binding b = new Binding("Code") {Source = aRec};
            eCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Name") {Source = aRec};
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Payable") {Source = aRec};
            // IsChecked binds two-way by default in WPF, so ticking the box writes back to the
            // record's Payable.
            cbPayable.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
