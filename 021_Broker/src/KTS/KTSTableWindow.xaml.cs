/*
 * Window showing a grid of KTSGoody2 rows with previous and new invoice cost, customs cost and net
 * weight, plus two XAML multi-value converters that color those rows and cells. Total rows are
 * painted grey and list rows light blue, and a new value above its previous one is shown blue,
 * below it green. Keyboard, text and spin input are intercepted so the three new-value cells of a
 * total row cannot be typed into. The window can open the cost table passed to its constructor and
 * can export the grid into a copy of an Excel template.
 */
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using ClosedXML.Excel;
using Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Broker.KTS
{
	public class BackgroundConverter : MarkupExtension, IMultiValueConverter
	{
		/// <summary>
		/// Returning itself lets the converter be used inline in XAML as a markup extension,
		/// without declaring a resource.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		public object Convert(object[] values, Type targetType, object parameter,
		System.Globalization.CultureInfo culture)
		{
			if (values[0] != DependencyProperty.UnsetValue)
			{
				KTSGoody2 curVal1 = values[0] as KTSGoody2;
				if (curVal1 == null)
					return Brushes.White;

				// Total rows take precedence, so a row that is both a total and a list row is
				// painted grey.
				if (curVal1.IsTotalGoody)
					return new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
				else if (curVal1.IsListGoodys)
					return new SolidColorBrush(Color.FromArgb(255, 212, 249, 255));
			}
			return Brushes.White;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	public class ForegroundConverter : MarkupExtension, IMultiValueConverter
	{
		/// <summary>
		/// Both brushes are created once per converter instance and reused for every cell.
		/// </summary>
		private readonly SolidColorBrush blue = new SolidColorBrush(Colors.Blue);
		private readonly SolidColorBrush green = new SolidColorBrush(Color.FromRgb(0, 165, 0));

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
			{
				// values[0] must be a boxed int column index or the cast throws; indexes other
				// than 3, 5 and 7 fall through to black.
				int column = (int)values[0];

				KTSGoody2 curVal1 = values[1] as KTSGoody2;
				if (curVal1 == null)
					return Brushes.Black;

				if (column == 3)//Invoice Cost
				{
					// An increase shows blue and a decrease green, and equal values fall through
					// to black; e.g. previous 100 and new 120 gives blue.
					if (curVal1.PreviousInvoicedCost < curVal1.InvoicedCost)
						return blue;
					else if (curVal1.PreviousInvoicedCost > curVal1.InvoicedCost)
						return green;
				}
				else if (column == 5)//Customs Cost
				{
					if (curVal1.PreviousCustomsCost < curVal1.CustomsCost)
						return blue;
					else if (curVal1.PreviousCustomsCost > curVal1.CustomsCost)
						return green;
				}
				else if (column == 7)//Net Weight
				{
					if (curVal1.PreviousNetWeightQuantity < curVal1.NetWeightQuantity)
						return blue;
					else if (curVal1.PreviousNetWeightQuantity > curVal1.NetWeightQuantity)
						return green;
				}
			}
				return Brushes.Black;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Логика взаимодействия для KTSTableWindow.xaml
	/// </summary>
	public partial class KTSTableWindow : Window
	{
		/// <summary>
		/// Stays null when no table is passed, which OpenOTS_click reports to the user as an old
		/// KTS.
		/// </summary>
		TableCosts _tc;
		public KTSTableWindow(TableCosts tc=null)
		{
            if (tc!=null)
            {
                _tc = tc;
            }
            InitializeComponent();
			this.view.PreviewTextInput+= view_PreviewTextInput;
			this.view.PreviewKeyDown += view_PreviewKeyDown;
		}
	
		void view_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Navigation keys always pass, so the user can still move off a total row's blocked
			// cell.
			if (e.Key != Key.Tab
			    && e.Key != Key.Left
			    && e.Key != Key.Right
			    && e.Key != Key.Up
			    && e.Key != Key.Down)
			{
				if (this.view.FocusedRow is KTSGoody2)
				{
					KTSGoody2 cur1 = (KTSGoody2)this.view.FocusedRow;
					if (cur1.IsTotalGoody)
					{
						if (this.view.FocusedColumn == this.clmInvoiceValueNew
						   || this.view.FocusedColumn == this.clmCustomsValueNew
						   || this.view.FocusedColumn == this.clmWeightNetto)
						{
							// Marking the key handled stops the grid from acting on it in a total
							// row's new-value columns.
							e.Handled = true;
						}
					}
				}
			}
		}
	
	    /// <summary>
	    /// Same check as view_PreviewKeyDown, but for character input: text typed into a total
	    /// row's new-value cells is discarded.
	    /// </summary>
	    void view_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (this.view.FocusedRow is KTSGoody2)
			{
				KTSGoody2 cur1 = (KTSGoody2)this.view.FocusedRow;
				if (cur1.IsTotalGoody)
				{
					if (this.view.FocusedColumn == this.clmInvoiceValueNew
					   || this.view.FocusedColumn == this.clmCustomsValueNew
					   || this.view.FocusedColumn == this.clmWeightNetto)
					{
						e.Handled = true;
					}
				}
			}
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		public IBindingList DataSource
		{
			get { return this.grid.ItemsSource as IBindingList; }
			set { this.grid.ItemsSource = value; }
		}

		/// <summary>
		/// Handling the spin event stops the editor from stepping values, so they change only
		/// through typed input.
		/// </summary>
		private void PART_Editor_Spin(object sender, SpinEventArgs e)
		{
			e.Handled = true;
		}

		private void OpenOTS_click(object sender, RoutedEventArgs e)
		{
			if (DataSource != null)
			{
                // KTS data without a cost table gets a message asking to recreate it instead of a
                // window.
                if (_tc == null)
                {
                    MessageBox.Show("У вас старая КТС (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КТС", "Внимание");
                    return;
                }

                TotalTableCostsWindow wnd = new TotalTableCostsWindow(false)
				{
					Owner = this.Owner,
					Title = "Общая таблица расходов (КТС)",
					DataSource = this._tc
				};
                wnd.ShowDialog();
            }
		}

		private void bExcExp_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new System.Windows.Forms.SaveFileDialog();
			// The workbook is opened from this template and saved under the user's chosen name, so
			// the template file itself is not written.
			string FileName = Core.FileUtils.GetPath() + "Templates\\KTSCorrectionTemplate.xlsx";
			dlg.DefaultExt = ".xlsx";
			dlg.Filter = "Excel Documents (.xlsx)|*.xlsx";

			Nullable<bool> result = dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK;
			if (result == true)
			{
				// Save document
				string filename = dlg.FileName;

				var workbook = new XLWorkbook(FileName);
				var ws = workbook.Worksheet(1);

				// Data starts at row 4 of the first sheet, one row per goody in grid order.
				int currRow = 4;
				// If the source is not a BindingList<KTSGoody2>, no rows are written and the
				// template copy is still saved.
				var tableItems = (grid.ItemsSource as BindingList<KTSGoody2>);
				if (tableItems != null)
				{
					//есть данные для выгрузки
						foreach (KTSGoody2 item in tableItems)
						{
							ws.Cell("B" + currRow.ToString()).SetValue(item.GoodyNumForTable ?? "");
							ws.Cell("C" + currRow.ToString()).SetValue(item.GoodsTNVEDCode ?? "");
							ws.Cell("D" + currRow.ToString()).SetValue(item.PreviousInvoicedCost);
							ws.Cell("E" + currRow.ToString()).SetValue(item.InvoicedCost);
							ws.Cell("F" + currRow.ToString()).SetValue(item.PreviousCustomsCost);
							ws.Cell("G" + currRow.ToString()).SetValue(item.CustomsCost);
							// Only the new customs cost is highlighted red, and only when it
							// differs from its previous value.
							if (item.CustomsCost != item.PreviousCustomsCost)
								ws.Cell("G" + currRow.ToString()).Style.Font.SetFontColor(XLColor.Red);

							ws.Cell("H" + currRow.ToString()).SetValue(item.PreviousNetWeightQuantity);
							ws.Cell("I" + currRow.ToString()).SetValue(item.NetWeightQuantity);
							currRow++;
						}
					}

					try
					{
						workbook.SaveAs(filename);
						// Opens the saved workbook with whatever program the system associates
						// with the file.
						var pinfo = new ProcessStartInfo(filename);
						Process.Start(pinfo);
					}
					catch (Exception ex)
					{
						// Failures from saving or opening are rethrown with the original message
						// appended to a user-facing text.
						throw new Exception("Не удалось сохранить файл.\nошибка:\n" + ex.Message);
					}
				}
			}



		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void Grid_OnKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void Grid_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			var grid = (GridControl)sender;
				// Enter moves to the next row and opens its editor, so values can be entered down
				// a column.
				if (e.Key == Key.Enter || e.Key == Key.Return)
				{
					grid.View.MoveNextRow();
					grid.View.ShowEditor();
				}
		}
    }
}
