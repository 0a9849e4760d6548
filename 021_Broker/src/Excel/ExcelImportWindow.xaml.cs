using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Broker.Excel.Models;
using ClosedXML.Excel;

namespace Broker.Excel
{
    /// <summary>
    /// Shows the first rows of the book and lets the user give each import parameter its column
    /// and the rows to read.
    /// </summary>
    public partial class ExcelImportWindow : Window
    {
        public class ParameterColumn
        {
            public string Id { get; set; }
            public string VisibleName { get; set; }
            public string Hint { get; set; }
            public List<string> Columns { get; set; }
            public string Column { get; set; }
        }

        private readonly List<ParameterColumn> _parameters;

        /// <summary>
        /// Parameter id to 1-based column number; parameters left without a column are absent.
        /// </summary>
        public Dictionary<string, int> Map { get; private set; }
        public int StartRow { get; private set; }
        /// <summary>
        /// 0 when no last row is given: the import reads to the last used row.
        /// </summary>
        public int EndRow { get; private set; }
        public bool IsClearOriginalList => chkClear.IsChecked == true;
        public bool IsAddImportedToAllGoods => chkAllGoods.IsChecked == true;

        public ExcelImportWindow(ExcelImportParametersBuilder parameters, DataTable preview)
        {
            InitializeComponent();

            var columns = new List<string> { "" };
            columns.AddRange(preview.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            _parameters = parameters.IncludeParameters.Values
                .Select(p => new ParameterColumn { Id = p.Id, VisibleName = p.VisibleName, Hint = p.Hint, Columns = columns, Column = "" })
                .ToList();
            parametersList.ItemsSource = _parameters;
            previewGrid.ItemsSource = preview.DefaultView;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(tbStartRow.Text, out var startRow) || startRow < 1)
            {
                MessageBox.Show("Укажите номер первой строки.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var endRow = 0;
            if (!string.IsNullOrWhiteSpace(tbEndRow.Text) && (!int.TryParse(tbEndRow.Text, out endRow) || endRow < startRow))
            {
                MessageBox.Show("Номер последней строки должен быть не меньше номера первой.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var map = _parameters.Where(p => !string.IsNullOrEmpty(p.Column))
                .ToDictionary(p => p.Id, p => XLHelper.GetColumnNumberFromLetter(p.Column));
            if (map.Count == 0)
            {
                MessageBox.Show("Выберите столбец хотя бы для одного параметра.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            Map = map;
            StartRow = startRow;
            EndRow = endRow;
            DialogResult = true;
        }
    }
}
