/*
 * Shows a GoodsGroupDescription as one editable text inside a layer. The change callback of the
 * DataSource dependency property binds the eGoodsDescription editor two-way to the data's
 * ListString. It also moves a ListChanged subscription from the old data's list to the new one. A
 * button returns to the lower layer through the LayerManager kept in Tag, and Enter or Shift+Enter
 * moves focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eTextGoodsGroupDescription.xaml
    /// </summary>
    public partial class eTextGoodsGroupDescription : UserControl
    {
        #region Static Constructors

        /// <summary>
        /// Registers DataSource once for the type with DataSourceChanged as its callback, so every
        /// change of the value, whether by code or by binding, runs that callback.
        /// </summary>
        static eTextGoodsGroupDescription()
        {
            PropertyMetadata metaData = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsGroupDescription), typeof(eTextGoodsGroupDescription), metaData);
        }

        #endregion Static Constructors

        #region Fields (1)
        #region DependencyProperty (1)

        public static readonly DependencyProperty DataSourceProperty;

        #endregion DependencyProperty (1)
        #endregion Fields (1)

        #region Properties (2)

        /// <summary>
        /// Элемент GoodsGroupDescription, в котором содержатся данные для заполнения
        /// </summary>
        public BrokerDataClasses.GoodsGroupDescription DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsGroupDescription;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        #endregion Properties (2)

        public eTextGoodsGroupDescription()
        {
            InitializeComponent();
        }

        #region Methods (5)
        #region Static (2)

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null and any type other than GoodsGroupDescription throw. The new value is already
            // stored by the time the callback runs.
            if (e.NewValue == null)
                throw new Exception("eTextGoodsGroupDescription.DataSource не может быть null.");

            if (e.OldValue is BrokerDataClasses.GoodsGroupDescription)
                ((BrokerDataClasses.GoodsGroupDescription)e.OldValue).List.ListChanged -= List_ListChanged;

            eTextGoodsGroupDescription me = (eTextGoodsGroupDescription)sender;
            if (e.NewValue is BrokerDataClasses.GoodsGroupDescription)
            {
                BrokerDataClasses.GoodsGroupDescription newData = (BrokerDataClasses.GoodsGroupDescription)e.NewValue;
                // List_ListChanged is static, so the subscription holds no reference to this
                // control, and unsubscribing from the old list needs no instance.
                newData.List.ListChanged += List_ListChanged;

                Binding bndDescription = new Binding("ListString");
                bndDescription.Source = newData;
                bndDescription.Mode = BindingMode.TwoWay;
                // This binding replaces any earlier one on EditValue, so the editor follows only
                // the newest data.
                me.eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bndDescription);
            }
            else throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" + e.NewValue.GetType().FullName + "\"");
        }

        private static void List_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }

        #endregion Static (2)

        #region Event Handlers (3)

        /// <summary>
        /// Tag must hold the LayerManager, and the control's own ZIndex tells BackLayer which layer
        /// to leave.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void ClassKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Shift+Enter moves focus back and returns early, while plain Enter moves it forward.
            // Either way Utils.RefreshBinding runs on the sender first and the key is marked
            // handled.
            if (e.Key == System.Windows.Input.Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == System.Windows.Input.Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        #endregion Event Handlers (3)
        #endregion Methods (5)
    }
}
