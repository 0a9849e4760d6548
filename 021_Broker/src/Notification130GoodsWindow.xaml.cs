/*
 * Shows the goods of a GTD as editable grid rows, so the user can tick goods and give each one a
 * subpoint letter, either one row at a time or in bulk. LoadRows turns the document's goods into
 * Row objects. The constructor binds that same list to the grid, so every handler changes the
 * shared Row objects and then refreshes the grid. Bulk actions act on the rows of the group
 * holding the cursor when the grid is grouped, and on all rows otherwise. Create commits any
 * pending cell edit and closes with a true dialog result, leaving the edited rows in Rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Broker
{
    /// <summary>
    /// Окно превью уведомления к 130-му решению: список товаров с отметкой,
    /// проставление подпункта п. 6 выделенной записи
    /// и проставление одинакового подпункта всем выделенным/отмеченным товарам.
    /// </summary>
    public partial class Notification130GoodsWindow : Window
    {
        public List<Row> Rows { get; private set; }

        /// <summary>
        /// Rows and grid.ItemsSource are the same list instance, so edits made in the grid show up
        /// through Rows without copying. The mass combo and the cell editors share one static
        /// Subpoints array.
        /// </summary>
        public Notification130GoodsWindow(List<Row> rows)
        {
            InitializeComponent();
            Rows = rows;
            grid.ItemsSource = rows;
            comboMassSubpoint.ItemsSource = Subpoints;
        }

        public static List<Row> LoadRows(BrokerDataClasses.GTD data)
        {
            // The units dictionary is taken for the declaration date, so unit codes resolve
            // against the version valid on that date.
            var Units = (sprUnits)AppData.Dictionarys.GetDictionary(c_Directory.UnitsOfQuantity, data.gA.Date);
            var rows = new List<Row>();
            for (int i = 0; i < data.Goodys.Count; i++)
            {
                var g = data.Goodys[i];
                var row = new Row();
                row.id = g.ID;
                // Num is the 1-based position in data.Goodys, so the third good gets "3".
                row.Num = (i + 1).ToString();
                row.IsTotalGoody = g.IsTotalGoody;
                row.IsListGoodys = g.IsListGoodys;
                row.Code = g.g33;
                row.Country = g.g34.Code;
                row.Invoice = g.g42.Count;
                // Goods delivered free of charge show with a strikethrough. For all other goods
                // Decor stays null.
                row.Decor = (g.g42GratisDelivery) ? TextDecorations.Strikethrough : null;
                row.MNR_g33 = g.RestrictionSign_sum;
                row.G31_1_stringvalue = g.g31.GoodsGroupDescription.StringValue;
                // The Any guard is needed because Aggregate without a seed throws on an empty
                // sequence. Quantities are summed per unit short name and joined with ", " in
                // order of first appearance: 2 pcs, 1 kg and 3 pcs give "5 pcs, 1 kg".
                if (g.g31.GoodsGroupDescription.List.Any())
                    row.CountGoody_g31 = g.g31.GoodsGroupDescription.List
                        .GroupBy(s => s.Unit.ShortName)
                        .Select(s => $"{s.Sum(d => d.Quantity)} {s.Key}")
                        .Aggregate((s, e) => s + ", " + e);
                // If the code is not in the dictionary, the raw code is shown after the text "код
                // е.и. " in place of a short name.
                sprUnitsRec u = Units.GetUnitByCode(g.g41.Name.Code);
                string UnitShortNameIn41 = "код е.и. " + g.g41.Name.Code;
                if (u != null)
                    UnitShortNameIn41 = u.ShortName;
                // With an empty CountValue_el, CountGoody_g41 stays null, not just the unit text.
                if (!string.IsNullOrEmpty(g.g41.CountValue_el))
                    row.CountGoody_g41 = g.g41.CountValue_el + " " + UnitShortNameIn41;
                row.Amount = g.g45;
                row.WNetto = g.g38;
                row.TradeRemedyRatesExists = TradeRemedyRatesContext.Check(g.g33);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Заполняет список подпунктов п. 6 в редакторе ячейки при его загрузке.
        /// </summary>
        private void SubpointEdit_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast assumes the event is wired only to ComboBoxEdit cells.
            var edit = (ComboBoxEdit)sender;
            edit.ItemsSource = Subpoints;
        }

        /// <summary>
        /// Строки группы, в которой стоит курсор, при группировке (любой колонки).
        /// </summary>
        private List<Row> GetFocusedGroupRows()
        {
            // The method returns null, never an empty list, when the grid is not grouped, nothing
            // is focused, or the group has no data rows. This lets callers fall back to all rows
            // with "?? Rows".
            if (!grid.IsGrouped)
                return null;
            int handle = view.FocusedRowHandle;
            if (handle == DevExpress.Data.DataControllerBase.InvalidRow)
                return null;
            // A focused data row is replaced by its parent group. If the handle is still not a
            // group row after that, there is no group to use.
            if (!grid.IsGroupRowHandle(handle))
                handle = grid.GetParentRowHandle(handle);
            if (!grid.IsGroupRowHandle(handle))
                return null;

            var result = new List<Row>();
            CollectGroupRows(handle, result);
            return result.Count > 0 ? result : null;
        }

        /// <summary>
        /// Walks the group depth-first and flattens nested subgroups, so a group split further by a
        /// second column still yields all of its goods. Only children whose row object is a Row are
        /// added.
        /// </summary>
        private void CollectGroupRows(int groupHandle, List<Row> result)
        {
            var count = grid.GetChildRowCount(groupHandle);
            for (int i = 0; i < count; i++)
            {
                var childHandle = grid.GetChildRowHandle(groupHandle, i);
                if (grid.IsGroupRowHandle(childHandle))
                {
                    CollectGroupRows(childHandle, result);   // вложенная группа
                    continue;
                }
                if (grid.GetRow(childHandle) is Row r)
                    result.Add(r);
            }
        }

        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Ticks the rows of the focused group, or all rows when not grouped. Rows outside the
            // group keep their current state.
            var group = GetFocusedGroupRows();
            foreach (var r in group ?? Rows)
                r.IsSelected = true;
            grid.RefreshData();
        }

        private void View_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Проставление одной записи подпункта п. 6 (обработчик столбца "Подпункт").
            if (e.Column != null && e.Column.FieldName == "Subpoint")
                Dispatcher.BeginInvoke(new Action(() => grid.RefreshData()));
        }

        private void ResetAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Commits the open cell edit first, so it cannot be written back after the reset.
            // IsSelected is cleared explicitly because setting Subpoint to null does not untick a
            // row.
            view.CommitEditing();
            foreach (var r in Rows)
            {
                r.IsSelected = false;
                r.Subpoint = null;
            }
            grid.RefreshData();
        }

        private void SetSubpointMass_OnClick(object sender, RoutedEventArgs e)
        {
            view.CommitEditing();
            // Берём "сырой" EditValue (строка буквы) или выбранный элемент из списка.
            string letter = comboMassSubpoint.EditValue as string;
            if (letter == null)
            {
                var item = (comboMassSubpoint.EditValue as SubpointItem)
                    ?? comboMassSubpoint.SelectedItem as SubpointItem;
                if (item != null)
                    letter = item.Letter;
            }
            if (string.IsNullOrEmpty(letter))
            {
                MessageBox.Show(this, "Выберите подпункт п. 6 в списке слева от кнопки «Проставить».", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Target choice: more than one highlighted row wins. Otherwise the ticked rows of the
            // focused group, or of all rows, are used. If none are ticked, the single highlighted
            // row is used, if there is one. Example: grouped by country with the cursor in CN, two
            // ticked CN goods and one ticked DE good, and one row highlighted: only the two CN
            // goods get the letter.
            var selected = view.SelectedRows.OfType<Row>().ToList();
            List<Row> targets;
            if (selected.Count > 1)
                // несколько строк, выделенных мышью (щелчок/Ctrl/Shift) —
                // подпункт проставляется только им, независимо от IsSelected.
                targets = selected;
            else
            {
                var group = GetFocusedGroupRows();
                targets = (group ?? Rows).Where(s => s.IsSelected).ToList();
                if (targets.Count == 0)
                    targets = selected;
            }
            if (targets.Count == 0)
            {
                MessageBox.Show(this, "Выделите строки товаров (щелчок по строкам, несколько — с Ctrl или Shift) или отметьте товары галочками. При группировке отмеченные товары ищутся в группе, в которой стоит курсор.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Assigning a letter also ticks each target row through the Subpoint setter.
            foreach (var r in targets)
                r.Subpoint = letter;
            grid.RefreshData();
        }

        private void Create_OnClick(object sender, RoutedEventArgs e)
        {
            // Commits a subpoint still being typed in a cell, so it reaches Rows before the dialog
            // result is set.
            view.CommitEditing();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Eleven subpoints, а to л. Only Letter is stored in Row.Subpoint; Display is the text
        /// shown in the lists.
        /// </summary>
        private static readonly SubpointItem[] Subpoints = new[]
        {
            new SubpointItem { Letter = "а", Display = "а — образцы (пробы) для исследований (испытаний) и измерений" },
            new SubpointItem { Letter = "б", Display = "б — образцы (пробы) для межлабораторных сличений, поверки, калибровки" },
            new SubpointItem { Letter = "в", Display = "в — образцы для научно-исследовательских и опытно-конструкторских работ" },
            new SubpointItem { Letter = "г", Display = "г — образцы для представительских целей, сувениры, рекламные материалы" },
            new SubpointItem { Letter = "д", Display = "д — запасные части для обслуживания и (или) ремонта продукции, в отношении которой подтверждено соответствие" },
            new SubpointItem { Letter = "е", Display = "е — комплектующие, компоненты, сырьё, материалы для производства" },
            new SubpointItem { Letter = "ж", Display = "ж — товары для дипломатических представительств и международных организаций" },
            new SubpointItem { Letter = "з", Display = "з — гуманитарная и техническая помощь" },
            new SubpointItem { Letter = "и", Display = "и — товары для ликвидации последствий стихийных бедствий и ЧС" },
            new SubpointItem { Letter = "к", Display = "к — продукция, бывшая в употреблении (эксплуатации)" },
            new SubpointItem { Letter = "л", Display = "л — единичный экземпляр (комплект деталей)" },
        };

        /// <summary>Строка товара для превью 130-го решения.</summary>
        public class Row : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string name)
            {
                // Copying the handler to a local means the delegate that was checked for null is
                // the one that gets invoked.
                var h = PropertyChanged;
                if (h != null)
                    h(this, new PropertyChangedEventArgs(name));
            }

            /// <summary>
            /// The ID of the source good, so a row can be matched back to its good in the GTD.
            /// </summary>
            public Guid id;

            private bool fIsSelected;
            public bool IsSelected
            {
                get { return fIsSelected; }
                set
                {
                    // Unchanged values raise no PropertyChanged.
                    if (fIsSelected == value)
                        return;
                    fIsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }

            private string fSubpoint;

            /// <summary>Буква подпункта п. 6 (а, б, ... л).</summary>
            public string Subpoint
            {
                get { return fSubpoint; }
                set
                {
                    // Setting null or empty clears the letter but leaves IsSelected as it was.
                    if (fSubpoint == value)
                        return;
                    fSubpoint = value;
                    OnPropertyChanged("Subpoint");
                    // Если выбран подпункт — товар отмечается для обработки автоматически.
                    if (!string.IsNullOrEmpty(value))
                        IsSelected = true;
                }
            }

            public string Num { get; set; }
            public string Code { get; set; }
            public string Country { get; set; }
            public decimal Invoice { get; set; }
            public string MNR_g33 { get; set; }
            public string G31_1_stringvalue { get; set; }
            public string CountGoody_g31 { get; set; }
            public string CountGoody_g41 { get; set; }
            public decimal Amount { get; set; }
            public decimal WNetto { get; set; }
            public bool TradeRemedyRatesExists { get; set; }
            public bool IsTotalGoody { get; set; }
            public bool IsListGoodys { get; set; }
            public System.Windows.TextDecorationCollection Decor { get; set; }
        }

        /// <summary>Подпункты п. 6.</summary>
        public class SubpointItem
        {
            public string Letter { get; set; }
            public string Display { get; set; }
        }
    }
}
