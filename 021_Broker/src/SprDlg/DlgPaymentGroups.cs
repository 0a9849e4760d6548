/*
 * Edit dialog for a payment group record. The SaveObject constructor binds the Name editor to the
 * record's Name property, and the button accepts the dialog. The parameterless constructor leaves
 * the editor unbound.
 */
using BaseDict;
using Sector.Core;
using System.Windows;
using System.Windows.Data;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPaymentGroups.xaml
    /// </summary>
    public partial class DlgPaymentGroups : BaseDlgEdit
    {
        public DlgPaymentGroups() 
            : base()
        {
            InitializeComponent();
        }

        public DlgPaymentGroups(SaveObject aRec) 
            : base(aRec)
        {
            InitializeComponent();

            Binding b = new Binding("Name") {Source = aRec};
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
