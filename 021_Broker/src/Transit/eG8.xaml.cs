/*
 * A user control that edits a G8 object and copies its data to and from the sprForeignPersons
 * dictionary shown in the grid. The constructor loads that dictionary and fills the grid.
 * Assigning DataSource binds the checkbox, the text editors and the address editor two-way to the
 * new G8. Check-in appends a saved record built from DataSource, check-out copies the focused
 * record back into DataSource, and typing an organization name moves grid focus to the first
 * match. DataSource must be set before Loaded, because the Loaded handler reads its MainObject.
 */
namespace Broker.Transit
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using BrokerDataClasses.Spr;
	using Broker.CommonControls;
	using BrokerDataClasses;
	using BrokerDataClasses.Transit;
	using G8 = BrokerDataClasses.Transit.G8;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Grid;
	using Sector.Core;
	using System.Windows.Controls.Primitives;

	public partial class eG8 : UserControl
	{
		private sprForeignPersons fSprForeignPersons;

		public eG8()
		{
			InitializeComponent();
			// Dictionary 19 is cast to sprForeignPersons, and linkName_Click opens the same
			// dictionary.
			fSprForeignPersons = (sprForeignPersons)AppData.Dictionarys.GetDictionary(19);
			grid.ItemsSource = fSprForeignPersons.List;
			// The first row is focused only when the list is non-empty, so an empty list is never
			// indexed.
			if (fSprForeignPersons.List.Count > 0)
				view.FocusedRow = fSprForeignPersons.List[0];
		}

		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
				"DataSource",
				typeof(G8),
				typeof(eG8),
				new PropertyMetadata(DataSourceChanged));

		public G8 DataSource
		{
			get { return GetValue(DataSourceProperty) as G8; }
			set { SetValue(DataSourceProperty, value); }
		}

		public UIElement DefaultElement
		{
			get { return eOrganizationName; }
		}

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// A null or non-G8 value throws. Otherwise each binding is made against the new object
			// and replaces the earlier binding on the same editor.
			if (e.NewValue == null)
				throw new Exception("eG8.DataSource не может быть null.");
			
			eG8 control = (eG8)sender;

			if (e.NewValue is G8)
			{
				G8 dataSource = (G8)e.NewValue;

				Binding binding = new Binding("ContractorIndicator");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.chkContractorIndicator.SetBinding(ToggleButton.IsCheckedProperty, binding);

				binding = new Binding("OrganizationName");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.eOrganizationName.SetBinding(TextEdit.EditValueProperty, binding);

				binding = new Binding("ShortName");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.eKrName.SetBinding(TextEdit.EditValueProperty, binding);

				binding = new Binding("NameLang");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.eLang.SetBinding(TextEdit.EditValueProperty, binding);

				binding = new Binding("MPO");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.eMPO.SetBinding(TextEdit.EditValueProperty, binding);

				binding = new Binding("Address");
				binding.Source = dataSource;
				binding.Mode = BindingMode.TwoWay;
				control.eAddress.SetBinding(eAddress.DataSourceProperty, binding);
			}
			else
				throw new Exception("eG8.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		private void bCheckIn_Click(object sender, RoutedEventArgs e)
		{
			// AddNew puts the record in the list before Assign and Save fill and persist it, so it
			// shows in the grid and can then be focused.
			sprForeignPersonsRec rec = (sprForeignPersonsRec)fSprForeignPersons.List.AddNew();
			rec.Assign(DataSource);
			rec.Save();
			view.FocusedRow = rec;
		}

		private void bCheckOut_Click(object sender, RoutedEventArgs e)
		{
			sprForeignPersonsRec rec = grid.GetFocusedRow() as sprForeignPersonsRec;
			if(rec != null)
				DataSource.Assign(rec);
		}

		private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			fSprForeignPersons.Exec(DataSource, null);
		}

		private void eOrganizationName_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			// The search is a case-insensitive substring match over Name, in list order, and empty
			// text leaves focus where it is. For example, typing "ab" focuses the first record
			// whose upper-cased Name contains "AB".
			if (!string.IsNullOrEmpty(eOrganizationName.Text))
			{
				for (int i = 0; i < fSprForeignPersons.List.Count; i++)
				{
					if (((sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationName.Text.ToUpper()))
					{
						view.FocusedRow = fSprForeignPersons.List[i];
						return;
					}
				}
			}
		}

		private void eOrganizationName_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter pushes the editor's text to the bound source before focus moves to the
				// next control.
				Broker.Utils.RefreshBinding(sender);
				((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The MPO label and editor are hidden unless the owning TD's regime direction is Back.
			if ((DataSource.MainObject as TD).Regime.Direction != Direction.Back)
			{
				tbMPO.Visibility = Visibility.Hidden;
				eMPO.Visibility = Visibility.Hidden;
			}
		}

		private void linkName_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary(19).Exec(DataSource, null);
		}

		private void linkLang_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary(26).Exec(DataSource, null);
		}
	}
}
