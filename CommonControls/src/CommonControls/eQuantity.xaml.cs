/*
 * Edits a quantity and its unit: whatever object is given as DataSource becomes the DataContext of
 * root, so the inner bindings read it. Clicking the unit caption runs dictionary 2 on the object
 * bound to eUnitCode. When Exec returns true, the code and name displays are reloaded from their
 * sources. Enter in a field refreshes that field's binding and moves focus on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;

namespace Broker.CommonControls
{
    /// <summary>
    /// Editor of a quantity of goods and its unit of measure (DataSource, or else the inherited
    /// DataContext: a GoodsQuantity). The unit caption opens the units directory.
    /// </summary>
    public partial class eQuantity : UserControl
    {
        /// <summary>
        /// Two-way by default, so a binding on DataSource can write back; each new value is copied
        /// into root.DataContext.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eQuantity),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((eQuantity)d).root.DataContext = e.NewValue));

        public eQuantity()
        {
            InitializeComponent();
        }

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private void Units_Click(object sender, RoutedEventArgs e)
        {
            object unit = eUnitCode.DataContext;
            // With no bound unit object the directory is not opened and focus is not moved.
            if (unit == null)
            {
                return;
            }
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(2); // the units directory
            if (dict != null && dict.Exec(unit))
            {
                // Both displays are re-read from their sources only when Exec returns true; a
                // missing binding is skipped by the null-conditional.
                eUnitCode.GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty)?.UpdateTarget();
                tbUnitName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            }
            eUnitCode.Focus();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // The focused element is cast and moved, so it must exist; the sender's binding is
            // refreshed before focus leaves it.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
