/*
 * Backs a WPF editor for the list of CIM ranges held by a G31_10 object, exposing that list, the
 * selected row, a character casing setting and commands to add, remove, clear and import rows. The
 * constructor binds the list, makes sure it has at least one row and a selection, and listens to
 * the owning goody's g33 so NotExport follows that code. Excel import checks each value with
 * NumberRegex through ValidationPredicate, brings it to the hyphenated form in TransformNumber,
 * and appends rows to this or every goody's G31_10 between BeginLoad and EndLoad. Each property
 * setter raises PropertyChanged only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using Broker.Excel.Models;
using Broker.Excel.Services;
using Sector.Core;
using ValidationResult = Broker.Excel.Models.ValidationResult;

namespace Broker.GTD.R2.G31Components.ViewModels;
using GTD = BrokerDataClasses.GTD;

public class G31_10_R2ViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    
    private G31_10 _g31_10;
    private BindingList<G31_10.CIMRange> _CIMRanges;
    private G31_10.CIMRange _selectedCIMRange;
    private CharacterCasing _characterCasing;

    /// <summary>
    /// Accepts two uppercase letters, then six and then ten uppercase letters or digits, each of
    /// the first two groups optionally followed by a hyphen. A value with both hyphens is 20
    /// characters long and one with none is 18. The regex is static and compiled, so one instance
    /// serves every view model.
    /// </summary>
    private static readonly Regex NumberRegex = new Regex("^([A-Z]{2})\\-?([A-Z0-9]{6})\\-?([A-Z0-9]{10})$", RegexOptions.Compiled);
    
    public G31_10 G31_10
    {
        get { return _g31_10; }
        set
        {
            if (_g31_10 == value)
            {
                return;
            }
            _g31_10 = value;
            OnPropertyChanged(nameof(G31_10));
        }
    }
    
    public BindingList<G31_10.CIMRange> CIMRanges
    {
        get { return _CIMRanges; }
        set
        {
            if (_CIMRanges == value)
            {
                return;
            }
            _CIMRanges = value;
            OnPropertyChanged(nameof(CIMRanges));
        }
    }

    public G31_10.CIMRange SelectedCIMRange
    {
        get => _selectedCIMRange;
        set
        {
            if (value == _selectedCIMRange)
            {
                return;
            }
            _selectedCIMRange = value;
            OnPropertyChanged(nameof(SelectedCIMRange));
        }
    }

    public CharacterCasing CharacterCasing
    {
        get => _characterCasing;
        set
        {
            if (_characterCasing == value)
            {
                return;
            }
            _characterCasing = value;
            OnPropertyChanged(nameof(CharacterCasing));
        }
    }

    public bool IsMarkingAfterProducer
    {
        // True only when CIMMarkingCode is exactly "ПВ". Setting false writes null, whatever code
        // was stored before.
        get => this.G31_10.CIMMarkingCode == "ПВ";
        set
        {
            if (value)
            {
                this.G31_10.CIMMarkingCode = "ПВ";
            }
            else
            {
                this.G31_10.CIMMarkingCode = null;
            }
            
            OnPropertyChanged(nameof(IsMarkingAfterProducer));
        }
    }

    
    public ICommand AddCIMRangeCommand { get; }
    
    public ICommand RemoveCIMRangeCommand { get; }
    
    public ICommand RemoveAllCommand { get; }

    public ICommand ImportFromExcelCommand { get; }

    /// <summary>
    /// Static, so every instance shares it. The empty-string key gives an unset identification
    /// means code its own entry.
    /// </summary>
    public static Dictionary<string, string> IdentificationMeansCodesWithDescription { get; } = new()
    {
        { string.Empty, "Не указано" },
        { "101", "Линейный штриховой код Code 128" },
        { "301", "DataMatrix код" },
        { "302", "QR код" },
        { "303", "MicroQR код" },
        { "401", "RFID-метка UHF-диапазона" },
        { "999", "Прочее" },
    };
    
    public G31_10_R2ViewModel(G31_10 g31_10, CharacterCasing characterCasing)
    {
        
        this.G31_10 = g31_10;
        // CIMRanges holds the list object returned by G31_10.CIM, so rows added or removed through
        // this view model change that same list.
        this.CIMRanges = this.G31_10.CIM;
        // Starting with at least one row lets First() below succeed, since it would throw on an
        // empty list.
        if (this.CIMRanges.Count == 0)
        {
            AddEmptyCIMRange();
        }
        this.SelectedCIMRange = this.CIMRanges.First();
        this.CharacterCasing = characterCasing;

        AddCIMRangeCommand = new RelayCommand(
            param =>
            {
                AddEmptyCIMRange();
            }, null);

        RemoveCIMRangeCommand = new RelayCommand(
            param =>
            {
                RemoveCIMRange();
            }, null);

        RemoveAllCommand = new RelayCommand(
            param =>
            {
                RemoveAll();
            }, null);

        ImportFromExcelCommand = new RelayCommand(
            param =>
            {
                ImportFromExcel();
            }, null);
        
        // PropertyChangedEventManager holds the subscription weakly, so the goody does not keep
        // this view model alive, and the g33 filter limits callbacks to that property. NotExport
        // is not computed here, only on later g33 changes.
        if (this.G31_10.MainObject is GTDGoody goody)
        {
            PropertyChangedEventManager.AddHandler(goody, OnGoodyTNVEDCodePropertyChanged, nameof(GTDGoody.g33));
        }
    }

    private void OnGoodyTNVEDCodePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(GTDGoody.g33))
        {
            if (sender is GTDGoody goody)
            {
                SetNotExportIfNeeded(goody);
            }
        }
    }

    private void SetNotExportIfNeeded(GTDGoody goody)
    {
        // Any g33 beginning with "4303" clears NotExport, and anything else, a null g33 included,
        // sets it. For example, "4303101000" gives false and "6403990000" gives true.
        if (goody.g33?.StartsWith("4303") == true)
        {
            this.G31_10.NotExport = false;
            return;
        }
        
        this.G31_10.NotExport = true;
    }
    
    public void ImportFromExcel()
    {
        var builder = 
            ExcelImportParametersBuilder.Init().AddParameter<string>("firstNumber", "Номер маркировки", ValidationPredicate).AvaliableNotSelectedParamEmptyReturn();

        bool result = ImportFromExcelProvider.TryImportFromExcel(builder, out ExcelImportReturnDataBuilder returnDataBuilder);

        // A null builder leaves every collection unchanged.
        if (returnDataBuilder is not null)
        {
            List<string> firstNumberList = returnDataBuilder.GetDataForParameter<string>("firstNumber").ToList();
            // In this mode the same numbers go to every goody of the declaration. That requires
            // this G31_10 to belong to a GTDGoody inside a GTD, and otherwise nothing is added
            // anywhere.
            if (returnDataBuilder.IsAddImportedToAllGoods)
            {
                if (G31_10.MainObject is GTDGoody goody && goody.MainObject is GTD gtd)
                {
                    IEnumerable<G31_10> g31_10s = gtd.Goodys.Select(g => g.g31.G31_10);
                    foreach (G31_10 g31_10 in g31_10s)
                    {
                        // IsClearOriginalList is applied to each goody, clearing its rows before
                        // appending.
                        FillCollectionG31_10(g31_10, firstNumberList, returnDataBuilder.IsClearOriginalList);
                    }
                }
            }
            else
            {
                FillCollectionG31_10(G31_10, firstNumberList, returnDataBuilder.IsClearOriginalList);
            }
        }
    }

    private void FillCollectionG31_10(G31_10 g31_10, List<string> firstNumberList, bool isClearList)
    {
        // EndLoad sits in finally so it still runs if TransformNumber throws partway through the
        // list. Rows added before the failure stay in place.
        try
        {
            g31_10.BeginLoad();
            if (isClearList)
            {
                g31_10.CIM.Clear();
            }

            foreach (var number in firstNumberList)
            {
                g31_10.CIM.Add(new G31_10.CIMRange(g31_10) {First = TransformNumber(number)});
            }
        }
        finally
        {
            g31_10.EndLoad();
        }
    }

    /// <summary>
    /// Expects values shaped as NumberRegex describes and returns them as three groups joined by
    /// hyphens. A null value passes through as null.
    /// </summary>
    private string TransformNumber(string? rawNumberValue)
    {
        if (rawNumberValue is null)
        {
            return null;
        }
            
        // A 20-character value already has both hyphens and is returned unchanged, for example
        // "AB-123456-ABCDEFGHIJ".
        if (rawNumberValue.Length == 20)
        {
            return rawNumberValue;
        }

        string[] split = rawNumberValue.Split('-');
        // With no hyphen the cuts fall at offsets 2 and 8, so "AB123456ABCDEFGHIJ" becomes
        // "AB-123456-ABCDEFGHIJ".
        if (split.Length == 1)
        {
            string firstPart = rawNumberValue.Substring(0, 2);
            string secondPart = rawNumberValue.Substring(2, 6);
            string thirdPart = rawNumberValue.Substring(8);

            return firstPart + '-' + secondPart + '-' + thirdPart;
        }
            
        if (split.Length == 2)
        {
            string first, second, third;

            // With the hyphen after the letters, "AB-123456ABCDEFGHIJ" keeps "AB" and cuts the
            // second piece after six characters.
            if (split[0].Length == 2)
            {
                first = split[0];
                second = split[1].Substring(0, 6);
                third = split[1].Substring(6);

                return first + '-' + second + '-' + third;
            }

            // With the hyphen before the last group, "AB123456-ABCDEFGHIJ" has its first piece cut
            // after two characters.
            first = split[0].Substring(0, 2);
            second = split[0].Substring(2);
            third = split[1];

            return first + '-' + second + '-' + third;
        }

        // Reached when splitting gives three or more pieces, that is, a value with two or more
        // hyphens that is not 20 characters long.
        throw new InvalidOperationException(
            "Трансформация строки невозможна. Входная строка не прошла валидацию regex");
    }

    /// <summary>
    /// Fails with a message for null or for a string that does not match NumberRegex, and succeeds
    /// otherwise.
    /// </summary>
    private ValidationResult ValidationPredicate(string? str)
    {
        if (str is null)
        {
            return new ValidationResult()
            {
                IsSuccess = false,
                ErrorMessage = $"Указанный параметр не может принимать пустые значения в колонке"
            };
        }

        Match match = NumberRegex.Match(str);
        if (match.Success)
        {
            return new ValidationResult()
            {
                IsSuccess = true,
                ErrorMessage = null
            };
        }

        return new ValidationResult()
        {
            IsSuccess = false,
            ErrorMessage = $"Значение - {str} не подходит для импорта в указанный параметр"
        };
    }

    public void AddEmptyCIMRange()
    {
        // The new range gets this G31_10 as its owner, is appended and becomes the selection.
        G31_10.CIMRange range = new G31_10.CIMRange(G31_10);
        CIMRanges.Add(range);
        SelectedCIMRange = range;
    }

    public void RemoveCIMRange()
    {
        // Shows a warning instead of removing when there is no selection or no row.
        if (SelectedCIMRange == null || CIMRanges.Count == 0)
        {
            MessageBox.Show("Выберите в таблице элемент для удаления.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation); 
            return;
        }

        CIMRanges.Remove(SelectedCIMRange);

        // Adds an empty row if the removal left the list empty, as the constructor does. Otherwise
        // the selection moves to the first remaining row.
        if (CIMRanges.Count == 0)
        {
            AddEmptyCIMRange();
            return;
        }
        
        SelectedCIMRange = CIMRanges.First();
    }

    public void RemoveAll()
    {
        // Clears only after the user answers Yes. It then adds one empty row so the list does not
        // stay empty.
        if(MessageBox.Show("Вы точно хотите удалить все?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
            CIMRanges.Clear();
            AddEmptyCIMRange();
        }
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
