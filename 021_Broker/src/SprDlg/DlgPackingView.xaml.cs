/*
 * Edits a packing-kind record in a dialog: the constructor that takes a record binds three
 * DevExpress editors to its PackingTypeCode, Name and StrCode properties, and the button handler
 * sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sector.Core;
using BaseDict;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логіка взаємодії для DlgPackingView.xaml
    /// </summary>
    public partial class DlgPackingView : BaseDict.BaseDlgEdit
    {
        /// <summary>
        /// Вид упаковки, для создания и редактирования
        /// </summary>
        public DlgPackingView()
        {
            // The parameterless constructor creates no bindings, so the editors start unbound.
            InitializeComponent();
        }

        /// <summary>
        ///  Вид упаковки для редактирования
        /// </summary>
        public DlgPackingView(SaveObject aRec) : base(aRec)
        {
            InitializeComponent();

            // These bindings must come after InitializeComponent, which creates the editor fields;
            // each binding takes aRec as its source.
            ePackingTypeCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("PackingTypeCode") { Source = aRec });
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Name") { Source = aRec });
            eStrCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("StrCode") { Source = aRec });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The handler only sets DialogResult to true and does not read the editors.
            DialogResult = true;
        }
    }
}
