/*
 * Editing dialog for a payment-code record. The constructor binds code, name, three country check
 * boxes, payment type and begin/end dates to the record, and fills the payment-type combo from a
 * fixed list. Editing either date calls Validate, which shows an inline warning and sets
 * validateTriger when the begin date is after the end date. The OK handler first lists every empty
 * required field in one message, then refuses to close while that flag is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;
using MessageBox = System.Windows.MessageBox;

namespace Broker.SprDlg
{
    /// <summary>
    /// Interaction logic for DlgPaymentCodeEdit.xaml
    /// </summary>
    public partial class DlgPaymentCodeEdit : BaseDict.BaseDlgEdit
    {
        /// <summary>
        /// One row of the payment-type combo: Key is what gets written into the record, Name is
        /// what the user sees.
        /// </summary>
        public class PaymentTypeInfo
        {
            public int Key { get; set; }

            public String Name { get; set; }
        }

        /// <summary>
        /// Seven fixed entries built once in the constructor: keys 1 to 6 and a catch-all 1000;
        /// being a BindingList it can serve directly as the combo's ItemsSource.
        /// </summary>
        readonly BindingList<PaymentTypeInfo> fPaymentTypes;

        public DlgPaymentCodeEdit()
        {
            InitializeComponent();
        }

        public DlgPaymentCodeEdit(Sector.Core.SaveObject aRec) : base(aRec)
        {
            InitializeComponent();

            Binding b = new Binding("Code");
            b.Source = aRec;
            eCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Name");
            b.Source = aRec;
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("KAZ");
            b.Source = aRec;
            cbKAZ.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("RUS");
            b.Source = aRec;
            cbRUS.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("BEL");
            b.Source = aRec;
            cbBEL.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            #region PaymentType

            fPaymentTypes = new BindingList<PaymentTypeInfo>();

            var paymentType = new PaymentTypeInfo();
            paymentType.Key = 1;
            paymentType.Name = "Сбор";

            fPaymentTypes.Add(paymentType);

            paymentType = new PaymentTypeInfo();
            paymentType.Key = 2;
            paymentType.Name = "Пошлина";

            fPaymentTypes.Add(paymentType);

            paymentType = new PaymentTypeInfo();
            paymentType.Key = 3;
            paymentType.Name = "Акциз";

            fPaymentTypes.Add(paymentType);

            paymentType = new PaymentTypeInfo();
            paymentType.Key = 4;
            paymentType.Name = "НДС";

            fPaymentTypes.Add(paymentType);

            paymentType = new PaymentTypeInfo();
            paymentType.Key = 5;
            paymentType.Name = "Защитная пошлина";

            fPaymentTypes.Add(paymentType);

            paymentType = new PaymentTypeInfo();
            paymentType.Key = 6;
            paymentType.Name = "Прочие платежи";

            fPaymentTypes.Add(paymentType);
            
            paymentType = new PaymentTypeInfo();
            paymentType.Key = 1000;
            paymentType.Name = "Неопределено";

            fPaymentTypes.Add(paymentType);

            // With ValueMember set to Key, the binding below stores the chosen entry's integer key
            // in the record's PaymentType, not the PaymentTypeInfo object, so a stored value
            // outside 1–6 and 1000 matches no row.
            cbPaymentType.ItemsSource = fPaymentTypes;
            cbPaymentType.ValueMember = "Key";
            cbPaymentType.DisplayMember = "Name";

            b = new Binding("PaymentType");
            b.Source = aRec;
            cbPaymentType.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            #endregion

            b = new Binding("BeginDate");
            b.Source = aRec;
            eBeginDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("EndDate");
            b.Source = aRec;
            eEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
        }

        /// <summary>
        /// Checks are collected rather than returned early, so one message names every missing
        /// field at once; the date-order check runs only after all fields are filled.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // проверим на заполнение полей
            var msg = new System.Text.StringBuilder("Не заполнены следующие поля:\n\n");
            bool fEmpty = false;

            // An unset date editor reports a value at or before this bound (for example
            // DateTime.MinValue), so any such date counts as empty.
            if ((eBeginDate.DateTime <= new DateTime(1800, 1, 1)))
            {
                msg.Append("Дата Начала\n");
                fEmpty = true;
            }
            if (string.IsNullOrEmpty(eCode.Text))
            {
                msg.Append("Код\n");
                fEmpty = true;
            }

            if (string.IsNullOrEmpty(eName.Text))
            {
                msg.Append("Наименование\n");
                fEmpty = true;
            }

            // The nested checks add the country line only when all three boxes are unchecked; any
            // one ticked box satisfies the rule.
            if (!cbKAZ.IsChecked.Value)
            {
                if (!cbRUS.IsChecked.Value)
                {
                    if (!cbBEL.IsChecked.Value)
                    {                        
                        msg.Append("Принадлежность к стране (хотя бы к одной)\n");
                        fEmpty = true;
                    }
                }
            }

            if (fEmpty)
            {
                MessageBox.Show(msg.ToString(), "Внимaние!", MessageBoxButton.OK);
                return;
            }

            // This flag reflects the last Validate call, which runs whenever either date editor
            // changes, so it matches the dates currently shown.
            if (validateTriger)
            {
                MessageBox.Show("Дата начала не может быть больше, чем дата окончания");
                return;
            }
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void eBeginDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            Validate();
        }

        private void eEndDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// An end date of DateTime.MinValue is treated as open-ended and never conflicts; otherwise
        /// a begin date later than the end date sets the flag and label text, and any other state
        /// clears both.
        /// </summary>
        public void Validate()
        {
            if (eEndDate.DateTime != DateTime.MinValue && eBeginDate.DateTime > eEndDate.DateTime)
            {
                this.label1.Content = "Дата начала не может быть больше, чем дата окончания";
                this.validateTriger = true;
            }
            else
            {
                this.validateTriger = false;
                this.label1.Content = "";
            }
        }

        public bool validateTriger;
    }
}
