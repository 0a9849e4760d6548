/*
 * A WPF user control that edits a goods item's delivery terms. Setting DataSource binds the
 * delivery terms code and the delivery place two-way to two DevExpress text editors. F2 or a
 * double-click on the code editor, and the link handler, focus that editor and open dictionary 25
 * for the document's date with DataSource as the target. Enter moves focus forward and Shift+Enter
 * moves it backward, each after refreshing the sender's binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CommonControl;
using Sector.Core;
using DevExpress.Xpf.Editors;

namespace Broker.GTD
{
    public partial class eGoodsItemDeliveryTerms : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Registers DataSource with a change callback, so every new value rebinds the editors; the
        /// callback does not run for the initial null default.
        /// </summary>
        static eGoodsItemDeliveryTerms()
        {
            PropertyMetadata meta = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsItemDeliveryTerms), typeof(eGoodsItemDeliveryTerms), meta);
        }
        public BrokerDataClasses.GoodsItemDeliveryTerms DataSource
        {
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsItemDeliveryTerms; }
            set { SetValue(DataSourceProperty, value); }
        }
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null assignment throws, so DataSource cannot be cleared once it has been set.
            if (e.NewValue == null)
                throw new Exception("eGoodsItemDeliveryTerms.DataSource не может быть null.");
            if (e.NewValue is BrokerDataClasses.GoodsItemDeliveryTerms)
            {
                eGoodsItemDeliveryTerms thisElement = (eGoodsItemDeliveryTerms)sender;
                BrokerDataClasses.GoodsItemDeliveryTerms ngv = (BrokerDataClasses.GoodsItemDeliveryTerms)e.NewValue;

                // Each binding is built in code with an explicit Source, and SetBinding replaces
                // the editor's previous binding, so the editors always follow the latest object.
                Binding b = new Binding("DeliveryTermsStringCode");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.eDeliveryTermsStringCode.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("DeliveryPlace");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.eDeliveryPlace.SetBinding(TextEdit.EditValueProperty, b);
            }
            else
                throw new Exception("eGoodsItemDeliveryTerms.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        public eGoodsItemDeliveryTerms()
        {
            InitializeComponent();
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender == eDeliveryTermsStringCode)
                linkDeleveryTerms_Click(null, null);
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's own z-index tells BackLayer which layer to
        /// leave, and the last layer type name is cleared afterwards.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Shift+Enter is checked first and returns, so the plain Enter branch below never also
            // runs for the same key press.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                return;
            }
            // F2 opens the dictionary only when the key comes from the code editor.
            if (sender == eDeliveryTermsStringCode && e.Key == Key.F2)
                linkDeleveryTerms_Click(null, null);            
        }

         private void linkDeleveryTerms_Click(object sender, RoutedEventArgs e)
         {
             eDeliveryTermsStringCode.Focus();
             // The document date is passed so that the dictionary is resolved for that date before
             // it fills DataSource.
             DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
             BrokerDataClasses.AppData.Dictionarys.GetDictionary(25, dt).Exec(DataSource);
         }
    }
}
