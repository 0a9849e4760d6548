/*
 * A WPF user control that lists the DocumentData44 items of a Document44 in a grid. Setting
 * DataSource through its dependency property points the grid at the List, and null or other types
 * throw. Add and delete change that List directly, with delete asking for confirmation. A combo
 * box editor inside the grid is captured in fDocument when it loads and is bound to the Documents
 * collection, so fDocument stays null until such an editor has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Grid;
using BrokerDataClasses;

namespace Broker.GTD
{
	/// <summary>
	/// Interaction logic for eDocument44.xaml
	/// </summary>
	public partial class eDocument44 : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its callback.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;
		

		public eDocument44()
		{
			InitializeComponent();
		}



		#region ИСТОЧНИК ДАННЫХ

		static eDocument44()
		{
			PropertyMetadata properyMetadata = new PropertyMetadata(
				new PropertyChangedCallback(DataSourceChanged));

			//зарегистрируем наше свойство
			DataSourceProperty = DependencyProperty.Register(
				"DataSource",//название свойства
				typeof(Document44),//тип элемента
				typeof(eDocument44),//тип владельца
				properyMetadata//метаданные
				);
		}
		/// <summary>
		/// Основной источник данных для формы.
		/// </summary>
		public Document44 DataSource
		{
			get { return GetValue(DataSourceProperty) as Document44; }
			set { this.SetValue(DataSourceProperty, value); }
		}
		#endregion
		#region Обработчики

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				throw new Exception("eDocument44.DataSource не может быть null.");
			eDocument44 cntrl = (eDocument44)sender;
			if (e.NewValue is Document44)//если тип аргумента подходит
			{
				Document44 data = (Document44)e.NewValue;
				// The grid shows the same List object that bAdd_Click and bDelete_Click modify.
				cntrl.grid.ItemsSource = data.List;
			}
			else
				throw new Exception("eDocument44.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}
		#endregion




		/// <summary>
		/// Returns to the previous layer via the LayerManager in Tag, keyed by this control's Z
		/// index.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			DocumentData44 dd = new DocumentData44();
			DataSource.List.Add(dd);
			view.FocusedRow = dd;
			// If the loaded combo box editor is already showing the new row, its selection is
			// reset so the row starts with no document chosen.
			EditGridCellData cell = fDocument == null ? null : fDocument.DataContext as EditGridCellData;
			if (cell != null && cell.RowData != null && cell.RowData.Row == dd)
				fDocument.SelectedItem = null;
		}

		/// <summary>
		/// Set only by eDocument_Loaded; null until the combo box editor has loaded.
		/// </summary>
		DevExpress.Xpf.Editors.ComboBoxEdit fDocument = null;

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			DocumentData44 dd = grid.GetFocusedRow() as DocumentData44;
			if (dd == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult rezult = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (rezult == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(dd);
			}
		}

		private void eDocument_Loaded(object sender, RoutedEventArgs e)
		{
			// The sender is the loaded combo box editor, whose item source is bound to the current
			// DataSource's Documents.
			fDocument = (DevExpress.Xpf.Editors.ComboBoxEdit)sender;
			Binding bind = new Binding("Documents");
			bind.Source = DataSource;
			fDocument.SetBinding(DevExpress.Xpf.Editors.LookUpEditBase.ItemsSourceProperty, bind);
			// With no documents to choose from, the editor is disabled rather than shown empty.
			if (DataSource.Documents.Count == 0)
			{
				fDocument.IsEnabled = false;
			}
		}
	}
}
