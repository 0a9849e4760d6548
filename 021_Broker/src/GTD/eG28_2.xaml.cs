/*
 * Edits one G28 record in a user control. When a G28 object is assigned to the DataSource
 * dependency property, the change callback binds each editor two-way to a matching property of
 * that object, so edits flow straight back into it. Text editors carry the codes, check editors
 * the first and last payment indicators, and date editors the first and last payment dates. The
 * button handler hands control back to the LayerManager held in Tag.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG28_2.xaml
    /// </summary>
    public partial class eG28_2 : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so each new value, including the first, rebinds all
        /// editors; assigning the same object again raises no change and does not rebind.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty
        = DependencyProperty.Register("DataSource",
         typeof(BrokerDataClasses.G28), typeof(eG28_2),
          new PropertyMetadata(DataSourceChanged));

        public eG28_2()
        {
            InitializeComponent();
            // Both date editors treat DateTime.MinValue as their empty value, so an unset date is
            // handled as empty instead of as the year-one date.
            eFirstPaymentDate.NullValue = DateTime.MinValue;
            eLastPaymentDate.NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Rejects null and any type other than G28 by throwing, so once a value is accepted the
        /// editors are always bound to some G28 object.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eG28_2.DataSource не может быть null.");
            }

            eG28_2 eG28 = (eG28_2)sender;

            if (e.NewValue is BrokerDataClasses.G28)
            {

                BrokerDataClasses.G28 dataSource = (BrokerDataClasses.G28)e.NewValue;

                // Each binding is created fresh with the G28 object as its explicit Source, so it
                // does not depend on the control's DataContext; the same pattern repeats for every
                // field below.
                Binding bind = new Binding("PaymentFormCode");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.ePaymentFormCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("DealFeatureCode");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eDealFeatureCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("DealNatureCode");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eDealNatureCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("PaymentFeature");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.ePaymentFeature.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("FirstPaymentIndicator");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eFirstPaymentIndicator.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, bind);

                bind = new Binding("FirstPaymentDate");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eFirstPaymentDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, bind);

                bind = new Binding("LastPaymentIndicator");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eLastPaymentIndicator.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, bind);

                bind = new Binding("LastPaymentDate");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eLastPaymentDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, bind);

                bind = new Binding("AgreementCurrencyCode");
                bind.Source = dataSource;
                bind.Mode = BindingMode.TwoWay;
                eG28.eAgreementCurrencyCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);
            }
            else
            {
                throw new Exception("eG28_2.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Expects Tag to hold the LayerManager that shows this control, and passes the control's
        /// Z-index so that manager knows which layer to step back from.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }
    }
}
