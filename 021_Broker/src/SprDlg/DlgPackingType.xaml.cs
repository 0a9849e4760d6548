using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sector.Core;
using BaseDict;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логіка взаємодії для DlgPackingType.xaml
    /// </summary>
    public partial class DlgPackingType : BaseDict.BaseDlgEdit
    {
        /// <summary>
        /// Тип упаковки, для создания и редактирования
        /// </summary>
        public DlgPackingType()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  Тип упаковки для редактирования
        /// </summary>
        public DlgPackingType(SaveObject aRec) : base(aRec)
        {
            // Editors are created by InitializeComponent, so the bindings below must come after it
            // or the fields are still null.
            InitializeComponent();

            // The path must match a property on the record; a wrong name fails silently in WPF and
            // leaves the field empty.
            eCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Code") { Source = aRec });
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Name") { Source = aRec });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog only when it is shown with ShowDialog; Cancel leaves the result
            // false through IsCancel.
            DialogResult = true;
        }
    }
}
