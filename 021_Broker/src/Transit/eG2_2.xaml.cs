/*
 * Edits a G2 object through the embedded eDcl editor, which the constructor configures by hiding
 * two tabs, showing the contractor controls and setting IsTD. Assigning DataSource hands the
 * object to eDcl and, when the owning TD's regime is an export, shows the MPO controls and binds
 * them to the object. The link handlers go through AppData dictionaries to clear or fill
 * BranchDescription. Unloading recalculates the object's string value.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using G2 = BrokerDataClasses.Transit.G2;
using Core;
using Sector.Core;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eG2_2.xaml
	/// </summary>
	public partial class eG2_2 : UserControl
	{
		public UIElement DefaultElement
		{
			// Reaches through eDcl into its nested eITN1 block for the RNN editor.
			get { return eDcl.eITN1.eRNN; }
		}

		public eG2_2()
		{
			InitializeComponent();
			// The tabs are collapsed before any data arrives, so they stay hidden whatever
			// DataSource is later assigned.
			eDcl.TabRu.Visibility = Visibility.Collapsed;
			eDcl.TabBl.Visibility = Visibility.Collapsed;
			eDcl.cbContractorIndicator.Visibility = Visibility.Visible;
			eDcl.cbContractorIndicator2.Visibility = Visibility.Visible;
			eDcl.lblContractor.Visibility = Visibility.Visible;
			eDcl.lblContractor2.Visibility = Visibility.Visible;

			eDcl.IsTD = true;
		}

		#region DependencyProperty

		public static readonly DependencyProperty DataSourceProperty =
			DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2_2), new PropertyMetadata(DataSourceChnaged));

		private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Null is rejected by throwing, so once a G2 is set the property cannot be cleared
			// again.
			if (e.NewValue == null)
				throw new Exception("eG2.DataSource не может быть null.");

			if (e.NewValue is G2)
			{
				eG2_2 eg2_2 = (eG2_2)sender;
				G2 g2 = (G2)e.NewValue;
				// eDcl receives the object before the direction check, so it is populated in both
				// branches.
				eg2_2.eDcl.DataSource = g2;

				// The hard cast requires MainObject to be a TD; any other type throws
				// InvalidCastException here.
				if (((TD)g2.MainObject).Regime.Direction == Direction.Экспорт)
				{
					// Only export changes these eight controls; for other directions they keep the
					// visibility set in XAML.
					eg2_2.eDcl.tbMPO1.Visibility = eg2_2.eDcl.eMPO1.Visibility = eg2_2.eDcl.tbMPO2.Visibility =
								eg2_2.eDcl.eMPO2.Visibility = eg2_2.eDcl.tbMPORu.Visibility = eg2_2.eDcl.eMPORu.Visibility =
								eg2_2.eDcl.tbMPOBl.Visibility = eg2_2.eDcl.eMPOBl.Visibility = Visibility.Visible;

					// All four check editors bind two-way to the same MPO property, so a tick in
					// any of them writes the one G2 value.
					eg2_2.eDcl.eMPO1.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty,
							new Binding("MPO") { Source = g2, Mode = BindingMode.TwoWay });
					eg2_2.eDcl.eMPO2.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty,
							new Binding("MPO") { Source = g2, Mode = BindingMode.TwoWay });
					eg2_2.eDcl.eMPORu.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty,
							new Binding("MPO") { Source = g2, Mode = BindingMode.TwoWay });
					eg2_2.eDcl.eMPOBl.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty,
							new Binding("MPO") { Source = g2, Mode = BindingMode.TwoWay });
				}
			}
			else
				throw new Exception("eG2.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
		}

		public G2 DataSource
		{
			get { return (G2)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		#endregion

		/// <summary>
		/// Tag must hold a LayerManager, otherwise this throws NullReferenceException; the
		/// control's own Z-index identifies the layer to leave.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
		}

		private void linkINN_Click(object sender, RoutedEventArgs e)
		{
			// When the dictionary's Exec returns true, each listed BranchDescription field,
			// including nested address and country fields, is reset to an empty string.
			if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource))
			{
				DataSource.BranchDescription.BIN = "";
				DataSource.BranchDescription.KPP = "";
				DataSource.BranchDescription.OrganizationName = "";
				DataSource.BranchDescription.ITN.RNN = "";
				DataSource.BranchDescription.Address.City = "";
				DataSource.BranchDescription.Address.Country.Code = "";
				DataSource.BranchDescription.Address.Country.Name = "";
				DataSource.BranchDescription.Address.PostalCode = "";
				DataSource.BranchDescription.Address.Region = "";
				DataSource.BranchDescription.Address.StreetHouse = "";
			}
		}

		private void linkNameOb_Click(object sender, RoutedEventArgs e)
		{
			// The participant record found for DataSource supplies the ID used to load dictionary
			// 21; a message box is shown instead if there is no record or the loaded list is
			// empty.
			sprParticipantsVEDRec pd = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
			if (pd != null)
			{
				sprFilials dict = (sprFilials)AppData.Dictionarys.GetDictionary(21, 570, pd.ID);
				if (dict.List.Count > 0)
					dict.Exec(DataSource.BranchDescription);
				else
					MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
				MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		private void eAddressObosob_Loaded(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Enter first pushes the sender's pending binding value, then moves focus to the next
		/// element in tab order.
		/// </summary>
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			DataSource.ReCalcStringValue();
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			// The path is built by plain concatenation onto FileUtils.GetPath(); a missing file
			// throws before Process.Start is called.
			string fname = FileUtils.GetPath() + "Instructions\\TD.docx";
			if (!File.Exists(fname))
				throw new Exception(string.Format("Не найден файл \"{0}\".", fname));
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fname));
		}


	}
}
