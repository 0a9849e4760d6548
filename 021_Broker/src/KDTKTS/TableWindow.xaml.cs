/*
 * Shows correction rows in a DevExpress grid and keeps the total row's new customs value cell from
 * being edited. It opens the cost table and exports the rows into an Excel template. Two
 * converters color each row's background by its kind, and color columns 3, 5 and 7 by whether the
 * value rose or fell against the previous one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BrokerDataClasses;
using Core;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.KDTKTS;
using ClosedXML.Excel;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace Broker.KDTKTS
{
    /// <summary>
    /// Логика взаимодействия для TableWindow.xaml
    /// </summary>
    public partial class KDTKTSTableWindow : Window
    {
        /// <summary>
        /// Stays null when no cost table is passed. OpenOTS_click then shows a warning instead of
        /// the table.
        /// </summary>
        private TableCosts _tc;
        public KDTKTSTableWindow(TableCosts tc = null)
        {
            if (tc != null)
            {
                _tc = tc;
            }

            InitializeComponent();
            view.PreviewTextInput += view_PreviewTextInput;
            view.PreviewKeyDown += view_PreviewKeyDown;
        }

        /// <summary>
        /// Navigation keys pass through so the user can still leave the cell. Every other key on
        /// the total row's clmCustomsValueNew is swallowed before the editor sees it.
        /// </summary>
        void view_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
                return;

            if (view.FocusedRow is KDTKTSGoody)
            {
                var focusedRow = (KDTKTSGoody)view.FocusedRow;
                if (focusedRow.IsTotalGoody)
                {
                    if (view.FocusedColumn == clmCustomsValueNew)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Typed characters come through text input rather than key-down, so they are blocked here
        /// as well for the same cell.
        /// </summary>
        void view_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (view.FocusedRow is KDTKTSGoody)
            {
                var focusedRow = (KDTKTSGoody)view.FocusedRow;
                if (focusedRow.IsTotalGoody)
                {
                    if (view.FocusedColumn == clmCustomsValueNew)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Returns null when the grid's items are not an IBindingList.
        /// </summary>
        public System.ComponentModel.IBindingList DataSource
        {
            get { return grid.ItemsSource as System.ComponentModel.IBindingList; }
            set { grid.ItemsSource = value; }
        }

        /// <summary>
        /// Marking the spin handled stops spin gestures from changing the editor's value.
        /// </summary>
        private void PART_Editor_Spin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            e.Handled = true;
        }

        private void OpenOTS_click(object sender, RoutedEventArgs e)
        {
            if (DataSource != null)
            {
                if (_tc == null)
                {
                    MessageBox.Show("У вас старая КДТ (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КДТ", "Внимание");
                    return;
                }
                // The cost window gets this window's owner, not this window, as its owner. It is
                // shown modally.
                var wnd = new Broker.TotalTableCostsWindow(false)
                {
                    Owner = Owner,
                    Title = "Общая таблица расходов (КДТ)",
                    DataSource = _tc
                };
                wnd.ShowDialog();
            }
        }

        private void bExcExp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlgSave = new System.Windows.Forms.SaveFileDialog();
            // The template is loaded only after a target file is chosen, and it is saved under the
            // new name. Cancelling the dialog writes nothing.
            var strPath = FileUtils.GetPath() + @"Templates\KDTKTSCorrectionTemplate.xlsx";
            dlgSave.DefaultExt = ".xlsx";
            dlgSave.Filter = "Excel Documents (.xlsx)|*.xlsx";

            if (dlgSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var strFileName = dlgSave.FileName;
                var wb = new XLWorkbook(strPath);
                var ws = wb.Worksheet(1);
                // Rows are written from row 4 down, so the template's upper rows keep their
                // content.
                int numberRow = 4;
                // Only a BindingList of KDTKTSGoody is exported. Any other item source still saves
                // a copy of the template with no data rows.
                var goodyList = grid.ItemsSource as System.ComponentModel.BindingList<KDTKTSGoody>;
                if (goodyList != null)
                {
                    foreach (var gd in goodyList)
                    {
                        var kdtktsGoody = gd;

                        ws.Cell("B" + numberRow).SetValue(kdtktsGoody.GoodyNumForTable??"");
                        ws.Cell("C" + numberRow).SetValue(kdtktsGoody.GoodsTNVEDCode??"");

                        ws.Cell("D" + numberRow).SetValue(kdtktsGoody.g42_prev);
                        // Column E holds the number of entries in g42, set against the previous
                        // figure g42_prev in column D.
                        ws.Cell("E" + numberRow).SetValue(kdtktsGoody.g42.Count);

                        ws.Cell("F" + numberRow).SetValue(kdtktsGoody.G45Prev);
                        ws.Cell("G" + numberRow).SetValue(kdtktsGoody.g45);

                        // A changed g45 is shown in red in column G. For example, 100 before and
                        // 120 now.
                        if (kdtktsGoody.g45 != kdtktsGoody.G45Prev)
                        {
                            ws.Cell("G" + numberRow).Style.Font.SetFontColor(XLColor.Red);
                        }

                        ws.Cell("H" + numberRow).SetValue(kdtktsGoody.g38_prev);
                        ws.Cell("I" + numberRow).SetValue(kdtktsGoody.g38);

                        numberRow++;
                    }
                }

                try
                {
                    wb.SaveAs(strFileName);
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strFileName));
                }
                catch (Exception ex)
                {
                    // A save or open failure is rethrown with only the original message text in
                    // the new exception.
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

        /// <summary>
        /// Enter moves to the next row and opens its editor, so values can be typed straight down a
        /// column.
        /// </summary>
        private void Grid_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var view = (DevExpress.Xpf.Grid.GridControl)sender;

            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                view.View.MoveNextRow();
                view.View.ShowEditor();
            }
        }
    }

    /// <summary>
    /// Paints total rows gray and list-goods rows light blue; total is checked first, so a row that
    /// is both stays gray. Anything else, including an unset value or another item type, is white.
    /// </summary>
    public class BackgroundConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Returning itself lets the converter be written directly as a markup extension in XAML.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue)
            {

                var kdtValue = values[0] as KDTKTSGoody;
                if (kdtValue == null)
                    return Brushes.White;

                if (kdtValue.IsTotalGoody)
                    return new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
                if (kdtValue.IsListGoodys)
                    return new SolidColorBrush(Color.FromArgb(255, 212, 249, 255));
            }
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// values[0] is the column number and must be an int; values[1] is the row. For columns 3, 5
    /// and 7 the current value is compared with the previous one. A higher current value gives blue
    /// and a lower one gives green. For example, G45Prev 100 and g45 120 is blue. Equal values and
    /// all other columns give black.
    /// </summary>
    public class ForegroundConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// These two brushes are created once per converter instance and reused for every cell.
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
                var colNum = (int)values[0];

                var kdtValue = values[1] as KDTKTSGoody;

                if (kdtValue == null)
                    return Brushes.Black;

                if (colNum == 3)
                {
                    if (kdtValue.g42_prev < kdtValue.g42.Count)
                        return blue;
                    if (kdtValue.g42_prev > kdtValue.g42.Count)
                        return green;
                }
                else if (colNum == 5)
                {
                    if (kdtValue.G45Prev < kdtValue.g45)
                        return blue;
                    if (kdtValue.G45Prev > kdtValue.g45)
                        return green;
                }
                else if (colNum == 7)
                {
                    if (kdtValue.g38_prev < kdtValue.g38)
                        return blue;
                    if (kdtValue.g38_prev > kdtValue.g38)
                        return green;
                }
            }
            return Brushes.Black;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
