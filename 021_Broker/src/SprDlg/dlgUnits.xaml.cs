/*
 * Edits a unit-of-measure record; the record constructor binds name, code, both short names and
 * the begin and end dates to editors. Each date change reruns Validate, which sets validateTriger
 * and a warning label when the begin date is after the end date. The OK button first lists empty
 * required fields, then refuses while that flag is set, and only after both checks sets
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text;

using SDT=BrokerDataClasses;


using Broker;
using BaseDict;
using Sector.Core;
using DevExpress.Xpf.Editors;
using CommonControl;

namespace Broker.SprDlg
{
	/// <summary>
	/// Interaction logic for DlgUnits.xaml
	/// </summary>
	public partial class dlgUnits : BaseDlgEdit
	{
		/// <summary>
		/// Only Validate sets this flag, so it stays false until one of the date editors raises
		/// EditValueChanged.
		/// </summary>
		public bool validateTriger;
		public dlgUnits()
		{
			InitializeComponent();
		}

		public dlgUnits(SaveObject aRec)
			: base(aRec)
		{
			InitializeComponent();

			eName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = aRec });
			eCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = aRec });
			eShortName.SetBinding(TextEdit.EditValueProperty, new Binding("ShortName") { Source = aRec });
			eShortName2.SetBinding(TextEdit.EditValueProperty, new Binding("ShortName2") { Source = aRec });
			eBeginDate.SetBinding(DateEditor.EditValueProperty, new Binding("BeginDate") { Source = aRec });
			eEndDate.SetBinding(DateEditor.EditValueProperty, new Binding("EndDate") { Source = aRec });


		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			StringBuilder s = new StringBuilder("Не заполнены следующие поля:\n\n");
			bool f = false;

			// A begin date at or before the 1800 cutoff, such as DateTime.MinValue, counts as not
			// filled in.
			if (eBeginDate.DateTime <= new DateTime(1800,1,1))
			{
				s.Append("Дата Начала\n");
				f = true;
			}
			if (string.IsNullOrEmpty(eCode.Text))
			{
				s.Append("Код\n");
				f = true;
			}
			if (string.IsNullOrEmpty(eName.Text))
			{
				s.Append("Наименование\n");
				f = true;
			}
			if (string.IsNullOrEmpty(eShortName.Text))
			{
				s.Append("Краткое наименование");
			}

			// All missing fields are reported together in a single message, so the user sees every
			// gap at once rather than one per click.
			if (f)
			{
				MessageBox.Show(s.ToString(), "Внимaние!", MessageBoxButton.OK);
				return;
			}

			if (validateTriger)
			{
				MessageBox.Show("Дата начала не может быть больше, чем дата окончания");
				return;
			}

			DialogResult = true;
		}

		private void eBeginDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			Validate();
		}

		private void eEndDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			Validate();
		}

		public void Validate()
		{
			DateTime beginDate = eBeginDate.DateTime;
			DateTime endDate = eEndDate.DateTime;

			// An end date of DateTime.MinValue means no end date and is never compared. Otherwise,
			// a begin date even one day later than the end date raises the flag, while equal dates
			// pass.
			if (endDate != DateTime.MinValue && beginDate > endDate)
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
