// Stand-in for DevExpress.Xpf.Grid.TableView (members of the payment windows): the editing events of
// the cells, raised from the shown DataGrid's own editing events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Xpf.Grid
{
	public partial class TableView
	{
		private bool fEditEventsHooked;
		private ShowingEditorEventHandler fShowingEditor;
		private EditorEventHandler fShownEditor;
		private CellValueChangedEventHandler fCellValueChanged;

		/// <summary>Kept only: the stand-in draws no footer with the totals (GridControl.UpdateTotalSummary computes them).</summary>
		public bool ShowTotalSummary { get; set; }

		/// <summary>Kept only: the stand-in draws no column menu, so nothing is removed from or added to it.</summary>
		public ObservableCollection<DependencyObject> ColumnMenuCustomizations { get; } = new ObservableCollection<DependencyObject>();

		/// <summary>Raised before a cell's editor opens; Cancel keeps the cell as it is.</summary>
		public event ShowingEditorEventHandler ShowingEditor
		{
			add { HookEditEvents(); fShowingEditor += value; }
			remove { fShowingEditor -= value; }
		}

		/// <summary>Raised when a cell's editor has opened.</summary>
		public event EditorEventHandler ShownEditor
		{
			add { HookEditEvents(); fShownEditor += value; }
			remove { fShownEditor -= value; }
		}

		/// <summary>Raised after an edited cell's value is written to the row.</summary>
		public event CellValueChangedEventHandler CellValueChanged
		{
			add { HookEditEvents(); fCellValueChanged += value; }
			remove { fCellValueChanged -= value; }
		}

		/// <summary>Kept only: the stand-in does not validate rows, so it never raises it.</summary>
		public event InvalidRowExceptionEventHandler InvalidRowException;

		/// <summary>Kept only: the stand-in shows no grid menu, so it never raises it.</summary>
		public event GridMenuEventHandler ShowGridMenu;

		/// <summary>
		/// The column of the current cell; null when no cell is current.
		/// </summary>
		public GridColumn FocusedColumn
		{
			get { return ColumnOf(ShownGrid.CurrentColumn); }
		}

		/// <summary>
		/// The selected cells: the current cell of each selected row.
		/// </summary>
		public IList<GridCell> GetSelectedCells()
		{
			DataGrid shown = ShownGrid;
			GridColumn column = ColumnOf(shown.CurrentColumn);
			return column == null ? new List<GridCell>()
				: shown.SelectedItems.Cast<object>().Select(row => new GridCell(GetRowHandle(row), column)).Where(c => c.RowHandle >= 0).ToList();
		}

		private void HookEditEvents()
		{
			if (fEditEventsHooked)
			{
				return;
			}
			fEditEventsHooked = true;
			DataGrid shown = ShownGrid;
			shown.BeginningEdit += (s, e) =>
			{
				ShowingEditorEventArgs args = new ShowingEditorEventArgs(ColumnOf(e.Column), e.Row.Item, GetRowHandle(e.Row.Item));
				fShowingEditor?.Invoke(this, args);
				e.Cancel = args.Cancel;
			};
			shown.PreparingCellForEdit += (s, e) =>
			{
				(e.EditingElement as TextBox)?.SelectAll();
				fShownEditor?.Invoke(this, new EditorEventArgs(ColumnOf(e.Column), GetRowHandle(e.Row.Item), null));
			};
			shown.CellEditEnding += (s, e) =>
			{
				if (e.EditAction != DataGridEditAction.Commit)
				{
					return;
				}
				GridColumn column = ColumnOf(e.Column);
				object row = e.Row.Item;
				// The binding writes the value after this event: the change is told once it is in the row.
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
				{
					fCellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column, row, GetRowHandle(row), column?.GetCellValue(row)));
				}));
			};
		}
	}
}
