/*
 * A unit-of-measure picker that switches between two unit dictionaries, ЕДВ ЕАЭС and ЕДИ, and
 * keeps the choice per context key in UnitDictionaryContext. The constructor decides the starting
 * dictionary from the current unit's code-list id, or by looking its code up in both dictionaries.
 * It then loads that dictionary for the given date and fills the grid through ApplyUnitsFilter,
 * which narrows some contexts to one category. Once the grid view has loaded, the radio buttons
 * reload the dictionary, and typing into the search box focuses the first matching row. A miss can
 * offer to switch to the other dictionary. OK needs a focused row and raises OnOkClicked before
 * closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using BaseDict;
using BrokerDataClasses;
using CommonControl;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.SprDlg
{
    public partial class DlgUnitsWithSwitch : BaseDict.BaseDictWindow
    {
        /// <summary>
        /// Set once by Load; until then OnUnitTypeChanged does nothing.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// The dictionary whose records the grid shows; it is replaced whenever the dictionary type
        /// changes.
        /// </summary>
        BaseDictionary _currentDictionary;
        /// <summary>
        /// Selects the category filter in ApplyUnitsFilter and whether search may fall back to the
        /// other dictionary.
        /// </summary>
        string _contextKey;
        /// <summary>
        /// Every dictionary reload passes this date to GetDictionary, so both dictionaries are read
        /// as of the same date.
        /// </summary>
        DateTime _date;
        /// <summary>
        /// When true the picker is fixed to ЕДВ ЕАЭС: the type panel is hidden, the shared context
        /// is never written and search never switches dictionary.
        /// </summary>
        bool _eecOnly;

        public DlgUnitsWithSwitch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base receives aDict, but the grid is filled from the dictionary chosen here, so
        /// aDict only matters when it already matches the chosen type.
        /// </summary>
        public DlgUnitsWithSwitch(BaseDictionary aDict, string contextKey, DateTime date, BrokerDataClasses.Unit currentUnit = null, bool eecOnly = false) : base(aDict)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.ShowFilterPanelMode= ShowFilterPanelMode.Never;

            _eecOnly = eecOnly;
            _currentDictionary = aDict;
            _contextKey = contextKey;
            _date = date;

            BrokerDataClasses.UnitDictionaryType initialType;
            
            // In this mode the choice is fixed, whatever unit is passed in.
            if (_eecOnly)
            {
                // ЕАЭС only mode
                initialType = BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;
                pnlDictType.Visibility = Visibility.Collapsed;
                rbEECUnits.IsChecked = true; // Force ЕАЭС selection
            }
            else
            {
                // Determine which dictionary type to use
                if (currentUnit != null && !string.IsNullOrEmpty(currentUnit.Code))
                {
                    // First check ElUnitCodeListId (most reliable indicator)
                    if (!string.IsNullOrEmpty(currentUnit.ElUnitCodeListId) && 
                        currentUnit.ElUnitCodeListId == "2064")
                    {
                        initialType = BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;
                    }
                    else if (!string.IsNullOrEmpty(currentUnit.ElUnitCodeListId) && 
                             currentUnit.ElUnitCodeListId == "2016")
                    {
                        initialType = BrokerDataClasses.UnitDictionaryType.ЕДИ;
                    }
                    else if (!string.IsNullOrWhiteSpace(currentUnit.ElUnitCodeListId))
                    {
                        // Any other ElUnitCodeListId means ЕДИ
                        initialType = BrokerDataClasses.UnitDictionaryType.ЕДИ;
                    }
                    else
                    {
                        // No ElUnitCodeListId - determine by searching in both dictionaries
                        initialType = DetermineTypeByCode(currentUnit.Code, date);
                    }
                }
                else
                {
                    // No current value - use ЕДВ ЕАЭС by default
                    initialType = BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;
                }
                
                // Set radio buttons based on determined type
                if (initialType == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС)
                {
                    rbEECUnits.IsChecked = true;
                }
                else // ЕДИ
                {
                    rbStandardUnits.IsChecked = true;
                }
            }
            
            // Set context before switching dictionary
            if (!_eecOnly)
            {
                // The type is stored under the context key before the dictionary is loaded, so
                // other readers of UnitDictionaryContext see the same choice for this context.
                BrokerDataClasses.UnitDictionaryContext.SetDictionaryType(contextKey, initialType);
            }
            
            // Switch to correct dictionary type if needed
            // ЕДВ_ЕАЭС = 1 is DictionarysID.ЕДВ_ЕАЭС (73)
            // ЕДИ = 0 is DictionarysID.ЕДИ (2)
            var dictionaryId = initialType == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС ? 
                BrokerDataClasses.DictionarysID.ЕДВ_ЕАЭС : BrokerDataClasses.DictionarysID.ЕДИ;
            // The dictionary passed to the constructor is replaced here by the one matching the
            // chosen type and date.
            _currentDictionary = AppData.Dictionarys.GetDictionary((int)dictionaryId, date);
            
            // Apply filter for Gabarity context
            ApplyUnitsFilter();
            
            // Update window title based on active dictionary
            Title = _currentDictionary.Name;
        }

        /// <summary>
        /// Looks the code up by exact, case-sensitive match. ЕДВ ЕАЭС is tried first, so a code
        /// found in both dictionaries resolves to ЕДВ ЕАЭС; a code found in neither also returns
        /// ЕДВ ЕАЭС. Each dictionary is read only if ExistDictionary reports it, and only when it
        /// has the expected class.
        /// </summary>
        private UnitDictionaryType DetermineTypeByCode(string code, DateTime date)
        {
            if (string.IsNullOrEmpty(code))
                return BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;

            // Try to find in ЕДВ ЕАЭС first
            if (AppData.Dictionarys.ExistDictionary((int)BrokerDataClasses.DictionarysID.ЕДВ_ЕАЭС))
            {
                var eecDict = AppData.Dictionarys.GetDictionary((int)BrokerDataClasses.DictionarysID.ЕДВ_ЕАЭС, date);
                // The type test also skips the lookup if the registry returns a different
                // dictionary class under this id.
                if (eecDict is sprUnitsEEC eecTyped)
                {
                    var foundInEEC = eecTyped.List.Cast<sprUnitsEECRec>().Any(u => u.Code == code);
                    if (foundInEEC)
                        return BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;
                }
            }

            // Try to find in ЕДИ
            if (AppData.Dictionarys.ExistDictionary((int)BrokerDataClasses.DictionarysID.ЕДИ))
            {
                var uediDict = AppData.Dictionarys.GetDictionary((int)BrokerDataClasses.DictionarysID.ЕДИ, date);
                if (uediDict is sprUnits uediTyped)
                {
                    var foundInUedi = uediTyped.List.Cast<sprUnitsRec>().Any(u => u.Code == code);
                    if (foundInUedi)
                        return BrokerDataClasses.UnitDictionaryType.ЕДИ;
                }
            }

            // Default fallback
            return BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС;
        }

        /// <summary>
        /// Chooses what the grid shows from _currentDictionary and _contextKey. For the three
        /// listed contexts in an ЕДВ ЕАЭС dictionary, the matching records are copied into a new
        /// BindingList, so the grid holds a filtered snapshot rather than the dictionary's own
        /// list. In every other case the dictionary's List is shown directly.
        /// </summary>
        private void ApplyUnitsFilter()
        {
            // Check if we have sprUnitsEEC dictionary
            if (_currentDictionary is sprUnitsEEC eecDictionary)
            {
                // Apply additional filters based on context
                if (_contextKey == "Gabarity" || _contextKey == "WoodAllowanceDeviation" || _contextKey == "WoodDiameter")
                {
                    // Filter to show only categoryId = 2 (длина)
                    var filteredData = eecDictionary.List.Cast<sprUnitsEECRec>()
                        .Where(u => u.CategoryId == 2)
                        .ToList();
                    
                    // Assigning through the DataSource property sets grid.ItemsSource.
                    DataSource = new System.ComponentModel.BindingList<sprUnitsEECRec>(filteredData);
                }
                else
                {
                    // For other contexts, show all records
                    DataSource = _currentDictionary.List;
                }
            }
            else
            {
                // For non-EEC dictionaries, just use regular data source
                DataSource = _currentDictionary.List;
            }
        }

        /// <summary>
        /// Maps the base window's data source onto the grid; the getter returns null if the
        /// ItemsSource is not an IBindingList.
        /// </summary>
        public override System.ComponentModel.IBindingList DataSource
        {
            get
            {
                return grid.ItemsSource as System.ComponentModel.IBindingList;
            }
            set
            {
                grid.ItemsSource = value;
            }
        }

        /// <summary>
        /// The getter reads the grid's focused row. The setter ignores null and keeps the current
        /// focus; every other value, whatever its type, is handed to FocusedRow unchanged.
        /// </summary>
        public override object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow();
            }
            set
            {
                if (value != null)
                {
                    // Handle both sprUnitsRec and sprUnitsEECRec
                    if (value is sprUnitsRec unitSpr)
                    {
                        view.FocusedRow = unitSpr;
                    }
                    else if (value is sprUnitsEECRec unitEEC)
                    {
                        view.FocusedRow = unitEEC;
                    }
                    else
                    {
                        view.FocusedRow = value;
                    }
                }
            }
        }

        private bool fIsModal;
        /// <summary>
        /// A plain stored flag with no effect inside this class.
        /// </summary>
        public override bool IsModal
        {
            get
            {
                return fIsModal;
            }
            set
            {
                fIsModal = value;
            }
        }

        /// <summary>
        /// Runs its body only once, even if the view raises Loaded again. The finally block sets
        /// loaded even if the DataContext assignment throws, so the radio-button handler becomes
        /// active and Load is not retried.
        /// </summary>
        void Load()
        {
            if (loaded)
                return;

            grid.Focus();
            try
            {
                // Gives the search editor the grid view as its DataContext.
                eSearchEdit.DataContext = view;
            }
            finally
            {
                loaded = true;
            }
        }

        private void view_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void view_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Forwards characters typed while the grid has focus into the search box, so the user can
        /// search without clicking into it. A backspace removes the last character, for example
        /// "кг" becomes "к". Other text below a space is dropped. Nothing is appended while the
        /// search text is null.
        /// </summary>
        private void view_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == "\b")
            {
                if (eSearchEdit?.Text?.Length > 0)
                    eSearchEdit.Text = eSearchEdit.Text.Substring(0, eSearchEdit.Text.Length - 1);
            }
            else
            {
                var str = e.Text;

                if (eSearchEdit?.Text != null && !string.IsNullOrEmpty(str) && str[0] >= ' ')
                    eSearchEdit.Text = eSearchEdit.Text + str;
            }
        }

        private void OnUnitTypeChanged(object sender, RoutedEventArgs e)
        {
            // Before Load has run, a change of radio button does not reload the dictionary, so the
            // choice made in the constructor stands.
            if (!loaded)
                return;

            // Anything other than the ЕАЭС button being checked, including a missing button, is
            // taken as ЕДИ.
            var type = rbEECUnits?.IsChecked == true ? BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС : BrokerDataClasses.UnitDictionaryType.ЕДИ;
            BrokerDataClasses.UnitDictionaryContext.SetDictionaryType(_contextKey, type);

            var dictionaryId = type == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС ? 
                BrokerDataClasses.DictionarysID.ЕДВ_ЕАЭС : BrokerDataClasses.DictionarysID.ЕДИ;
            var newDict = AppData.Dictionarys.GetDictionary((int)dictionaryId, _date);
            _currentDictionary = newDict;
            ApplyUnitsFilter();
            
            // Update window title based on active dictionary
            Title = newDict.Name;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            OnOkClicked(EventArgs.Empty);
            DialogResult = true;
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void view_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bOk_Click(null, null);
        }

        private void eSearchEdit_TextChanged(object sender, EditValueChangedEventArgs e)
        {
            // The search is queued at background priority, so it runs after the current input has
            // been processed and reads the editor's latest text rather than the event's value.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Clearing the box keeps the current focus; no search runs on empty text.
                if (string.IsNullOrEmpty(eSearchEdit.Text))
                    return;

                // Lower-casing both the query and the fields in the search helpers makes the match
                // case-insensitive, using the current culture.
                var searchText = eSearchEdit.Text.ToLower();
                
                // First, try to find in current dictionary
                if (SearchInCurrentDictionary(searchText))
                    return;
                
                // If not found and context supports EEC, try other dictionary
                if (IsContextSupportingEEC())
                {
                    TrySwitchToAlternativeDictionaryAndSearch(searchText);
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Scans the grid's current items in order and focuses and scrolls to the first whose code
        /// or name contains the query as a substring. For example, the query "м" stops at the first
        /// row whose code or name contains "м". Items of any other type never match. An empty or
        /// non-list source returns false, which lets the caller try the other dictionary.
        /// </summary>
        private bool SearchInCurrentDictionary(string searchText)
        {
            // Search in the current grid data source
            var dataSource = grid.ItemsSource as System.Collections.IList;
            if (dataSource == null || dataSource.Count == 0)
                return false;

            for (int i = 0; i < dataSource.Count; i++)
            {
                var item = dataSource[i];
                
                // Check if item matches search criteria
                bool matches = false;
                
                // Handle both sprUnitsRec and sprUnitsEECRec
                if (item is sprUnitsRec unitRec)
                {
                    var code = unitRec.Code?.ToLower() ?? "";
                    var name = unitRec.Name?.ToLower() ?? "";
                    matches = code.Contains(searchText) || name.Contains(searchText);
                }
                else if (item is sprUnitsEECRec eecRec)
                {
                    var code = eecRec.Code?.ToLower() ?? "";
                    var name = eecRec.Name?.ToLower() ?? "";
                    matches = code.Contains(searchText) || name.Contains(searchText);
                }
                
                if (matches)
                {
                    // Focus on matching row
                    view.FocusedRow = item;
                    view.ScrollIntoView(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ЕАЭС-only mode never falls back. Otherwise only these three context keys allow the
        /// search to offer the other dictionary.
        /// </summary>
        private bool IsContextSupportingEEC()
        {
            if (_eecOnly)
                return false;
            
            return _contextKey == "Gabarity" || _contextKey == "Wood" || _contextKey == "Traceability";
        }

        /// <summary>
        /// Picks the opposite of the type stored in UnitDictionaryContext for this context, not of
        /// the radio buttons, and loads that dictionary for _date. It then finds the first record
        /// whose lower-cased code or name contains the query. If one exists, the user is asked
        /// whether to switch; declining leaves everything unchanged, so the same question comes
        /// back on the next edit that misses here and hits there.
        /// </summary>
        private void TrySwitchToAlternativeDictionaryAndSearch(string searchText)
        {
            var currentType = BrokerDataClasses.UnitDictionaryContext.GetDictionaryType(_contextKey);
            var alternativeType = currentType == BrokerDataClasses.UnitDictionaryType.ЕДИ ? 
                BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС : BrokerDataClasses.UnitDictionaryType.ЕДИ;
            var alternativeDictID = alternativeType == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС ? 
                BrokerDataClasses.DictionarysID.ЕДВ_ЕАЭС : BrokerDataClasses.DictionarysID.ЕДИ;
            
            var alternativeDictionary = AppData.Dictionarys.GetDictionary((int)alternativeDictID, _date);
            
            // Search in alternative dictionary
            object foundItem = null;
            foreach (var item in alternativeDictionary.List)
            {
                string code = "";
                string name = "";
                
                if (item is sprUnitsRec unitRec)
                {
                    code = unitRec.Code?.ToLower() ?? "";
                    name = unitRec.Name?.ToLower() ?? "";
                }
                else if (item is sprUnitsEECRec eecRec)
                {
                    code = eecRec.Code?.ToLower() ?? "";
                    name = eecRec.Name?.ToLower() ?? "";
                }
                
                // Records of any other type keep empty code and name, and an empty string contains
                // only the empty query, which the caller never passes.
                if (code.Contains(searchText) || name.Contains(searchText))
                {
                    foundItem = item;
                    break;
                }
            }
            
            if (foundItem != null)
            {
                var dictName = alternativeType == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС ? "ЕАЭС" : "стандартном";
                var result = MessageBox.Show(
                    $"Единица измерения найдена в {dictName} справочнике. Переключиться на него?",
                    "Найдено в другом справочнике",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                
                if (result == MessageBoxResult.Yes)
                {
                    // Switch dictionary
                    BrokerDataClasses.UnitDictionaryContext.SetDictionaryType(_contextKey, alternativeType);
                    fDict = alternativeDictionary;
                    // The grid gets the dictionary's full List here.
                    DataSource = alternativeDictionary.List;
                    
                    // Update radio buttons
                    if (alternativeType == BrokerDataClasses.UnitDictionaryType.ЕДВ_ЕАЭС)
                    {
                        rbEECUnits.IsChecked = true;
                    }
                    else
                    {
                        rbStandardUnits.IsChecked = true;
                    }
                    
                    // Update window title
                    Title = alternativeDictionary.Name;
                    
                    // Focus on found item
                    Dispatcher.BeginInvoke(new Action(() => {
                        view.FocusedRow = foundItem;
                        view.ScrollIntoView(foundItem);
                    }), DispatcherPriority.Background);
                }
            }
        }
    }
}
