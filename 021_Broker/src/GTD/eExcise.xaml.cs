/*
 * Edits the excise entries of an Excise object. Assigning DataSource binds the grid to its
 * ExiseInfoList, and each change of the grid's focused row rebinds the series, first number, last
 * number and quantity editors to that row. The add, delete and delete-all handlers re-insert a
 * blank ExciseInfo whenever the list becomes empty, so the grid always has a row to focus. Editor
 * casing follows the shared PrintProperty settings, whose change event is subscribed in the
 * constructor and released on Unloaded, where ClearEmpty is also called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Sector.Core;
using Sender;
using CommonControl;
using Broker.CommonControls;

namespace Broker.GTD
{
	public partial class eExcise : UserControl
	{

		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its change callback.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;

		public Excise DataSource
		{
			// The "as" cast yields null when the stored value is not an Excise.
			get { return GetValue(DataSourceProperty) as Excise; }
			set { SetValue(DataSourceProperty, value); }
		}

		public eExcise()
		{
			InitializeComponent();
			// The handler is attached to a static, shared object and is detached again in
			// UserControl_Unloaded.
			BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
		    SetCharacterCasing();
		}

		private void PrintProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a change of AllowLowerCase reapplies casing; every other property change is
			// ignored.
			if (e.PropertyName == "AllowLowerCase")
			    SetCharacterCasing();
		}

	    private void SetCharacterCasing()
	    {
	        // Only the three text editors get the casing; the numeric quantity editor is left
	        // unchanged.
	        var characterCasing = BrokerDataClasses.AppData.Properties.PrintProperty.GetCharacterCasing();
	        eExciseSerieses.CharacterCasing = characterCasing;
	        eExciseFirstNumber.CharacterCasing = characterCasing;
	        eExciseLastNumber.CharacterCasing = characterCasing;
	    }


	    static eExcise()
		{
			PropertyMetadata meta = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Excise), typeof(eExcise), meta);
		}

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Setting DataSource to null throws instead of clearing the grid.
			if (e.NewValue == null)
				throw new Exception("eExcise.DataSource не может быть null.");

			eExcise o = (eExcise)sender;
			if (e.NewValue is Excise)
			{

                Excise ed = (Excise)e.NewValue;

                // Guarantees at least one entry, so that indexing [0] below cannot fail on an
                // empty list.
                if (ed.ExiseInfoList.Count == 0)
                {
                    ExciseInfo exciseInfo = new ExciseInfo(ed.MainObject);
                    ed.ExiseInfoList.Add(exciseInfo);
                }
                o.grid.ItemsSource = ed.ExiseInfoList;
                o.grid.View.FocusedRow = ed.ExiseInfoList[0];

				return;
			}
			throw new Exception("eExcise.DataSource не поддреживает тип данных \"" + e.NewValue.GetType().FullName + "\".");
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new entry is tied to the same MainObject as the rest of the list.
			ExciseInfo exciseinfo = new ExciseInfo((BrokerDataClasses.BrokerSaveObject)DataSource.MainObject);
		    DataSource.ExiseInfoList.Add(exciseinfo);
			grid.View.FocusedRow = exciseinfo;
		    // Sends keyboard focus to the series editor so the new row can be typed into at once.
		    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eExciseSerieses);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
		    var exciseinfo = grid.GetFocusedRow() as ExciseInfo;
		    if (exciseinfo == null)
		    {
		        MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		        return;
		    }
            var messRes = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
		    if (messRes == MessageBoxResult.Yes)
		        DataSource.ExiseInfoList.Remove(exciseinfo);

            // Runs whatever the user answered; for example, deleting the only row leaves a count
            // of 0, so a blank row is added and focused.
            if (DataSource.ExiseInfoList.Count == 0)
            {
                DataSource.ExiseInfoList.Add(new ExciseInfo((BrokerDataClasses.BrokerSaveObject)DataSource.MainObject));
                grid.View.FocusedRow = DataSource.ExiseInfoList[0];
            }
		}

	    private void bDeleteAll_Click(object sender, RoutedEventArgs e)
	    {
            var exciseinfo = grid.GetFocusedRow() as ExciseInfo;
            var messRes = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messRes == MessageBoxResult.Yes)
                DataSource.ExiseInfoList.Clear();

            if (DataSource.ExiseInfoList.Count == 0)
            {
                DataSource.ExiseInfoList.Add(new ExciseInfo((BrokerDataClasses.BrokerSaveObject)DataSource.MainObject));
                grid.View.FocusedRow = DataSource.ExiseInfoList[0];
            }

        }

		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			// Numbers rows from 1 by row handle rather than list index, so the numbering follows
			// the grid's display order: handle 0 shows 1.
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
		}

		/// <summary>
		/// Returns to the previous layer through the LayerManager kept in Tag, identified by this
		/// control's ZIndex.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		    (Tag as LayerManager).LastLayerTypeName = "";
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
			    // Enter with both the series and first number empty closes the layer, but the
			    // binding refresh and focus move below still run.
			    if (String.IsNullOrEmpty(eExciseFirstNumber.Text) && String.IsNullOrEmpty(eExciseSerieses.Text))
			        button1_Click(null, null);
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				// Marked handled so Enter is not processed further.
				e.Handled = true;
			}
		}

		private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			// Each editor gets a new binding whose Source is the focused row; quantity is OneWay,
			// so it is only displayed, never written back.
			Binding b;

			b = new Binding("ExciseSerieses");
			b.Source = view.FocusedRow;
			b.Mode = BindingMode.TwoWay;
			eExciseSerieses.SetBinding(BaseEdit.EditValueProperty, b);

			b = new Binding("ExciseFirstNumber");
			b.Source = view.FocusedRow;
			b.Mode = BindingMode.TwoWay;
			eExciseFirstNumber.SetBinding(BaseEdit.EditValueProperty, b);

			b = new Binding("ExciseLastNumber");
			b.Source = view.FocusedRow;
			b.Mode = BindingMode.TwoWay;
			eExciseLastNumber.SetBinding(BaseEdit.EditValueProperty, b);

			b = new Binding("ExciseQuantity");
			b.Source = view.FocusedRow;
			b.Mode = BindingMode.OneWay;
			eExciseQuantity.SetBinding(NumericEdit.EditValueProperty, b);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
            BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
            DataSource.ClearEmpty();
		}

        private void bImportExcel_Click(object sender, RoutedEventArgs e)
        {
            // IsLoaded is off while the dialog fills the list and is restored afterwards; the
            // change notice is raised only when the dialog returns true.
            DataSource.IsLoaded = false;
            bool? ret = ExcelImportDlg.ShowExcelImportDialog(DataSource.ExiseInfoList, DataSource.MainObject, null, false);
            if (ret == true)
                DataSource.DoPropertyChanged("ExiseInfoList");
            DataSource.IsLoaded = true;
            // Recalculates the string value after every import attempt, including a cancelled one.
            DataSource.ReCalcStringValue();
        }

        private void EExciseNumber_OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textEdit = sender as TextEdit;
            // Selecting all text on focus lets typing replace the existing number.
            textEdit?.SelectAll();
        }
    }
}
