/*
 * An edit dialog for a transport record with code, name and a begin/end date range. The
 * constructor binds four editors straight to the passed record. The date editors' change events
 * call Validate, which shows an inline warning and keeps the public validateTriger flag. The OK
 * handler first lists any empty required fields, then refuses to close while that flag is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text;

using BaseDict;
using Sector.Core;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace Broker.SprDlg
{
    public partial class DlgTransport : BaseDlgEdit
    {
        /// <summary>
        /// True while the begin date is later than a set end date; only Validate writes it, and
        /// button1_Click reads it to block closing.
        /// </summary>
        public bool validateTriger = false;

        public DlgTransport()
        {
            InitializeComponent();
        }

        public DlgTransport(SaveObject aRec) : base(aRec)
        {
            InitializeComponent();

            eCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Code") { Source = aRec });
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Name") { Source = aRec });
            eBeginDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("BeginDate") { Source = aRec });
            eEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("EndDate") { Source = aRec });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The header text and the field names are gathered into one message, so every missing
            // field is reported in a single box.
            StringBuilder oBuilder = new StringBuilder("Не заполнены следующие поля:\n\n");
            bool oValid = false;
            // An unset date editor reads as a very early date, so anything on or before this
            // cutoff counts as not filled in.
            if (eBeginDate.DateTime <= new DateTime(1800, 1, 1)) { oBuilder.Append("Дата Начала\n"); oValid = true; }
            if (string.IsNullOrEmpty(eCode.Text)) { oBuilder.Append("Код\n"); oValid = true; }
            if (string.IsNullOrEmpty(eName.Text)) { oBuilder.Append("Наименование\n"); oValid = true; }
            if (oValid)
            {
                MessageBox.Show(oBuilder.ToString(), "Внимaние!", MessageBoxButton.OK);
                return;
            }

            // This check runs only after the required fields pass, and it reads the flag as
            // Validate last left it rather than re-checking the dates.
            if (validateTriger)
            {
                MessageBox.Show("Дата начала не может быть больше, чем дата окончания");
            }
            else
            {
                DialogResult = true;
            }
        }

        private void eBeginDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            Validate();
        }

        private void eEndDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            Validate();
        }

        public void Validate()
        {
            // An end date equal to DateTime.MinValue is treated as open-ended, so no end date is
            // never an error. For example, a begin date later than a filled end date sets the flag
            // and shows the label; clearing the end date resets both.
            if (eEndDate.DateTime != DateTime.MinValue && eBeginDate.DateTime > eEndDate.DateTime)
            {
                label1.Content = "Дата начала не может быть больше, чем дата окончания";
                validateTriger = true;
            }
            else
            {
                validateTriger = false;
                label1.Content = "";
            }
        }
    }
}
