/*
 * Edits, in a grid, the list of goods-group descriptions held by a GoodsGroupDescription. Setting
 * DataSource binds the grid to its List, and the add, delete and delete-all buttons change that
 * list in place while keeping at least one row after deletions. Editors inside grid rows are bound
 * to the focused row in their Loaded handlers. The unit-of-measure buttons open the GTD unit
 * dictionary using the owning document's date.
 */
namespace Broker
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using BrokerDataClasses;
	using BrokerDataClasses.Service;
	using CommonControl;
	using DevExpress.Xpf.Bars;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Editors.Settings;
	using DevExpress.Xpf.Grid;

	public partial class GoodsDescriptionWindow : Window
    {		
		private GoodsGroupDescription fDataSource;

		public GoodsDescriptionWindow()
		{
			this.InitializeComponent();
		}

		public GoodsGroupDescription DataSource
		{
			get { return fDataSource; }
			set
			{
				// Assigning the same object again is ignored. Assigning null stores null without
				// rebinding the grid.
				if (this.fDataSource == value)
					return;
				this.fDataSource = value;
				if (fDataSource != null)
					DoLink(fDataSource);
			}
		}

		private void DoLink(GoodsGroupDescription data)
		{
			grid.ItemsSource = data.List;
		}

		private void eQuantity_Loaded(object sender, RoutedEventArgs e)
		{
			// The editor is bound two-way to the Quantity of whichever row is focused when the
			// editor loads.
			if ((view.FocusedRow != null) && (sender is NumericEdit))
			{
				Binding binding = new Binding("Quantity");
				binding.Source = view.FocusedRow;
				binding.Mode = BindingMode.TwoWay;
				((NumericEdit)sender).SetBinding(NumericEdit.EditValueProperty, binding);
			}
		}

		private void linkEdIzm_Click(object sender, RoutedEventArgs e)
		{
			var info = grid.GetFocusedRow() as GoodsGroupInformation;
			if (info == null)
				return;

			// The document's date is found as in edIzm_click, so an owner other than a GTD works too.
			AppData.Dictionarys.GetDictionary(ServiceClassifierType.GTDEdIzm, new object[] { GTDService.GetDocumentDate(DataSource) }).Exec(info.Unit, null);
		}

		private void eCodeEdIzm_Loaded(object sender, RoutedEventArgs e)
		{
			if ((view.FocusedRow != null) && (sender is TextEdit))
			{
				Binding binding = new Binding("Code");
				// Binds to the Code of the focused row's Unit object rather than to the row
				// itself.
				binding.Source = ((GoodsGroupInformation)view.FocusedRow).Unit;
				((TextEdit)sender).SetBinding(TextEdit.EditValueProperty, binding);
			}
		}

		private void bAdd_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Each new row is created for the same MainObject as the description and then focused.
			// Keyboard focus moves to the grid so editing can start at once.
			var info = new GoodsGroupInformation(DataSource.MainObject);
			DataSource.List.Add(info);
			view.FocusedRow = info;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), grid);
		}

		private void bDelete_ItemClick(object sender, ItemClickEventArgs e)
		{
			var info = grid.GetFocusedRow() as GoodsGroupInformation;
			if (info == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(info);
				// Removing the last row adds a blank one right away, so the list is never left
				// empty after a delete.
				if (DataSource.List.Count == 0)
				{
					DataSource.List.Add(new GoodsGroupInformation(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}
		}

		private void bDeleteAll_ItemClick(object sender, ItemClickEventArgs e)
		{
			var info = grid.GetFocusedRow() as GoodsGroupInformation;
			if (DataSource.List.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					// No question is asked when the list is already empty. Otherwise the list is
					// cleared and one blank row replaces the deleted ones.
					DataSource.List.Clear();
					DataSource.List.Add(new GoodsGroupInformation(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}

		}

		private void DateEditSettings_Loaded(object sender, RoutedEventArgs e)
		{
			// Makes DateTime.MinValue the editor's null value, so such dates are shown with the
			// null text instead of as a date.
			if (sender is DateEditSettings)
			{
				((DateEditSettings)sender).NullValue = DateTime.MinValue;
				((DateEditSettings)sender).NullText = "";
			}
		}

		private void grid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the next grid row. The event is not marked handled, so the key
			// still reaches the focused element.
			if (e.Key == Key.Enter)
				GridCommands.MoveNextRow.Execute(null, null);
		}

		private void bClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void edIzm_click(object sender, RoutedEventArgs e)
		{
			var info = grid.GetFocusedRow() as GoodsGroupInformation;
			if (info == null)
				return;

			DateTime date = GTDService.GetDocumentDate(DataSource);
			AppData.Dictionarys.GetDictionary(ServiceClassifierType.GTDEdIzm, new object[] { date }).Exec(info.Unit, null);
		}
	}
}
