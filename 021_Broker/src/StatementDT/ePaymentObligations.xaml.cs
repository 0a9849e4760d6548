/*
 * Provides a WPF editor for a PaymentObligations object, which is passed in through the DataSource
 * dependency property. Every change of DataSource binds six editors two-way to the new object in
 * code: payment code, value, currency, document number, start date and end date. Pressing Enter
 * refreshes the sender's binding and then moves focus onward. The link handlers open the
 * payment-kind dictionary, or the currency dictionary for the document's date, against the current
 * DataSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using BrokerDataClasses;
using Broker.Properties;
using Broker.Spr;
using Broker.CommonControls;
using CommonControl;
using BrokerDataClasses.StatementDT;
using Sector.Core;

namespace Broker.StatementDT
{
    public partial class ePaymentObligations : UserControl
    {
        /// <summary>
        /// Backing field for DataSource; it is registered in the static constructor with the
        /// DataSourceChanged callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        static ePaymentObligations()
        {
            PropertyMetadata propmetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(PaymentObligations), typeof(ePaymentObligations), propmetadata);
        }
        public ePaymentObligations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the payment code editor to code outside this control.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return ePaymentCode;
            }
        }

        public PaymentObligations DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as PaymentObligations;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value throws; a value that is not a PaymentObligations reaches the else
            // branch and throws with its type name.
            if (e.NewValue == null)
                throw new Exception("ePaymentObligations.DataSource не может быть null.");

            ePaymentObligations ei = sender as ePaymentObligations;
            if (e.NewValue is PaymentObligations)
            {
                var a = (PaymentObligations)e.NewValue;

                // Each SetBinding replaces the editor's previous binding, so after a reassignment
                // the old object is no longer edited.
                ei.ePaymentCode.SetBinding(TextEdit.EditValueProperty, new Binding("PaymentCode") { Source = a, Mode = BindingMode.TwoWay });
                ei.ePaymentValue.SetBinding(NumericEdit.EditValueProperty, new Binding("PaymentValue") { Source = a, Mode = BindingMode.TwoWay });
                ei.eCurrencyCode.SetBinding(TextEdit.EditValueProperty, new Binding("CurrencyCode") { Source = a, Mode = BindingMode.TwoWay });
                ei.eDocNumber.SetBinding(TextEdit.EditValueProperty, new Binding("DocNumber") { Source = a, Mode = BindingMode.TwoWay });
                ei.eDocDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("DocDate") { Source = a, Mode = BindingMode.TwoWay });
                ei.eDocEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("DocEndDate") { Source = a, Mode = BindingMode.TwoWay });

            }
            else
                throw new Exception("PaymentObligations.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the filler form, this checks that something has focus and calls
            // Utils.RefreshBinding on the sender before focus moves.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        private void linkPaymentCode_Click(object sender, RoutedEventArgs e)
        {
            // Payment kinds are requested without a date, whereas currencies below are requested
            // for the document date.
            AppData.Dictionarys.GetDictionary(EDictionary.SprPaymentKinds).Exec(DataSource, null);
        }
        private void linkCurrencyCode_Click(object sender, RoutedEventArgs e)
        {
            var DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            AppData.Dictionarys.GetDictionary(EDictionary.SprCurrencies, DocDate).Exec(DataSource, null);
        }

        /// <summary>
        /// Tag must hold the LayerManager; it receives this control's Z-index to leave this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }
    }
}
