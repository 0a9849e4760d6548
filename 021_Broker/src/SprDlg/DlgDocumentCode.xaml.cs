/*
 * An edit dialog for a document-code record. The constructor binds its editors to the record's
 * properties. The OK button (button1_Click) checks the required fields and the date order before
 * setting DialogResult to true. Validate runs whenever either date changes and keeps
 * validateTriger and label1 current, and button1_Click reads that flag.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BaseDict;
using DevExpress.Xpf.Editors;
using Sector.Core;

namespace Broker.SprDlg {
	/// <summary>
	/// Interaction logic for DlgDocumentCode.xaml
	/// </summary>
	public partial class DlgDocumentCode  : BaseDlgEdit{
		public DlgDocumentCode() {
			InitializeComponent();
		}
		/// <summary>
		/// Validate sets this flag, and while it is true OK is refused.
		/// </summary>
		public bool validateTriger = false;
		public DlgDocumentCode(SaveObject aRec)
			: base(aRec) {
			InitializeComponent();
			var bCode = new Binding("Code"); bCode.Source = aRec;
			this.eCode.SetBinding(TextEdit.EditValueProperty, bCode);

			var bName = new Binding("Name"); bName.Source = aRec;
			this.eName.SetBinding(TextEdit.EditValueProperty, bName);

			var bpname = new Binding("PrintName"); bpname.Source = aRec;
			cb_printname.SetBinding(CheckBox.IsCheckedProperty, bpname);
			cb_printreport.SetBinding(CheckBox.IsCheckedProperty, new Binding("PrintReport") { Source = aRec });

			var bBeginDate = new Binding("BeginDate"); bBeginDate.Source = aRec;
			this.eBeginDate.SetBinding(DateEdit.EditValueProperty, bBeginDate);

			var bEndDate = new Binding("EndDate"); bEndDate.Source = aRec;
			this.eEndDate.SetBinding(DateEdit.EditValueProperty, bEndDate);

			var bKAZ = new Binding("KAZ"); bKAZ.Source = aRec;
			this.eKAZ.SetBinding(CheckEdit.EditValueProperty, bKAZ);

			var bRUS = new Binding("RUS"); bRUS.Source = aRec;
			this.eRUS.SetBinding(CheckEdit.EditValueProperty, bRUS);

		    var bBEL = new Binding("BEL");
		    bBEL.Source = aRec;
            this.eBEL.SetBinding(CheckEdit.EditValueProperty, bBEL);

		    var bARM = new Binding("ARM");
			bARM.Source = aRec;
			this.eARM.SetBinding(CheckEdit.EditValueProperty, bARM);

			var bKGZ = new Binding("KGZ");
			bKGZ.Source = aRec;
			this.eKGZ.SetBinding(CheckEdit.EditValueProperty, bKGZ);


		}

		private void button1_Click(object sender, RoutedEventArgs e) {
			StringBuilder strBuilder = new StringBuilder("Не заполнены следующие поля:\n\n");
			bool FlagError = false;

			// A missing begin date, or one not later than the 1800 cutoff, is reported as
			// unfilled.
			if (this.eBeginDate.DateTime == null)
			{
				strBuilder.Append("Дата Начала\n");
				FlagError = true;
			}
			else 
			{
				DateTime date = (DateTime)eBeginDate.DateTime;
                if (date <= new DateTime(1800, 1, 1))
				{
					strBuilder.Append("Дата Начала\n");
					FlagError = true;
				}
			}

			if (String.IsNullOrEmpty(this.eCode.Text.ToString())) {
				strBuilder.Append("Код\n");
				FlagError = true;
			}

			if (String.IsNullOrEmpty(this.eName.Text.ToString())) {
				strBuilder.Append("Наименование\n");
				FlagError = true;
			}
			// At least one of the five country checkboxes must be checked.
			if (!eKAZ.IsChecked.Value && !eRUS.IsChecked.Value && !eBEL.IsChecked.Value && !eARM.IsChecked.Value && !eKGZ.IsChecked.Value) {
				strBuilder.Append("Принадлежность к стране (хотя бы к одной)\n");
				FlagError = true;
			}

			// All unfilled fields are listed together in one message.
			if (FlagError) {
				MessageBox.Show(strBuilder.ToString(), "Внимaние!", MessageBoxButton.OK);
			}
			else
			{
				// The date order is checked only after every required field passes.
				if (validateTriger)
				{
						MessageBox.Show("Дата начала не может быть больше, чем дата окончания");
				}
				else
				{
						DialogResult = true;
				}
			}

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
		/// An error is flagged when the end date is set (neither null nor MinValue) and the begin
		/// date is later. For example, a begin date one day after the end date sets the flag and
		/// shows the message in label1.
		/// </summary>
		public void Validate()
		{
			DateTime endDate = (DateTime)eEndDate.DateTime;
			if (eEndDate.DateTime != null && (DateTime)eEndDate.DateTime != DateTime.MinValue && (DateTime)eBeginDate.DateTime > (DateTime)eEndDate.DateTime)
			{
				this.label1.Content = "Дата начала не может быть больше, чем дата окончания";
				validateTriger = true;
			}
			else
			{
				validateTriger = false;
			    this.label1.Content = "";
            }
		}
	}
}
