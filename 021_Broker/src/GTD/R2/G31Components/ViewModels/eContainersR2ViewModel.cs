/*
 * Edits the ContainerInfo records of a Containers object and keeps its ContainerQuantity equal to
 * the record count after adds and deletes. The add and delete paths leave at least one record and
 * select the record they add. Only the selected record is watched. A change to its type code
 * triggers validation against the container type dictionary, and changes to its length or
 * width/height code refresh SelectedContainerSizeCodes. That two-character field is parsed into
 * the two codes or sent to a modal size picker. Dictionary lookups use the selected record's
 * document date. Subscribe and Unsubscribe tie CharacterCasing to a shared print setting.
 */
using BrokerDataClasses;
using Broker.GTD.R2.G31Components.Services;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using static BrokerDataClasses.AppData;
using System.Windows;
using Broker.GTD.R2.G31Components.Views;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    public class eContainersR2ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region prop

        private CharacterCasing _characterCasing;
        public CharacterCasing CharacterCasing
        {
            get
            {
                return _characterCasing;
            }
            set
            {
                if (_characterCasing == value)
                    return;
                _characterCasing = value;
                OnPropertyChanged("CharacterCasing");
            }
        }

        private Containers _containers;
        public Containers Containers
        {
            get
            {
                return _containers;
            }
            set
            {
                if (_containers == value)
                    return;
                _containers = value;
                OnPropertyChanged("Containers");
            }
        }

        private ContainerInfo _selectedContainerInfo;
        public ContainerInfo SelectedContainerInfo
        {
            get
            {
                return _selectedContainerInfo;
            }
            set
            {
                if (_selectedContainerInfo == value)
                    return;

                // The old record is detached before the swap, so its later edits no longer trigger
                // validation here. At most one record is subscribed at a time.
                if (_selectedContainerInfo != null)
                    _selectedContainerInfo.PropertyChanged -= OnContainerInfoPropertyChanged;

                _selectedContainerInfo = value;

                if (_selectedContainerInfo != null)
                    _selectedContainerInfo.PropertyChanged += OnContainerInfoPropertyChanged;

                OnPropertyChanged("SelectedContainerInfo");
                // The size field reflects the new record's codes, so it must be re-announced as
                // well.
                OnPropertyChanged("SelectedContainerSizeCodes");
            }
        }

        /// <summary>
        /// Код размера, конкатенация кода длины контейнера и кода ширины/высоты  контейнера. Зачастую такой код является первыми двумя символами шифра плана груза
        /// </summary>
        public string SelectedContainerSizeCodes
        {
            get
            {
                // Example: length code "A" and width/height code "B" read back as "AB". With no
                // selection the field is empty.
                return SelectedContainerInfo != null ? $"{SelectedContainerInfo.ContainerLengthCode}{SelectedContainerInfo.ContainerWidthHeightCode}" : string.Empty;
            }
            set
            {
                // Setting parses the text rather than storing it, and the getter always rebuilds
                // the value from the record.
                TrySetContainerSizeCodes(value);
            }
        }

        #region Commands

        public ICommand LinkContainerTypeCodeCommand { get; }

        public ICommand CheckContainerTypeCodeCommand { get; }

        public ICommand LinkContainerSizeCodesCommand { get; }

        public ICommand CheckContainerSizeCodesCommand { get; }

        public ICommand AddContainerInfoCommand { get; }

        public ICommand DeleteContainerInfoCommand { get; }

        public ICommand DeleteAllCommand { get; }

        public ICommand ImportFromExcelCommand { get; }

        #endregion Commands

        #endregion prop

        public eContainersR2ViewModel(Containers containers)
        {
            Containers = containers;

            // An empty list gets a blank record first, because First() below throws on an empty
            // sequence.
            if (Containers.ContainerInfo.Count == 0)
                AddEmptyContainerInfo();

            SelectedContainerInfo = Containers.ContainerInfo.First();

            LinkContainerTypeCodeCommand = new RelayCommand(param => LinkContainerTypeCode());
            CheckContainerTypeCodeCommand = new RelayCommand(param => CheckContainerTypeCode());
            LinkContainerSizeCodesCommand = new RelayCommand(param => LinkContainerSizeCodes(SelectedContainerSizeCodes));
            // Both size commands open the picker with the current codes preselected.
            CheckContainerSizeCodesCommand = new RelayCommand(param => LinkContainerSizeCodes(SelectedContainerSizeCodes));
            AddContainerInfoCommand = new RelayCommand(param => AddEmptyContainerInfo());
            DeleteContainerInfoCommand = new RelayCommand(param => DeleteContainerInfo());
            DeleteAllCommand = new RelayCommand(param => DeleteAllContainersInfo());
            ImportFromExcelCommand = new RelayCommand(param => ImportExcel());
        }

        #region SearchWithSuggestionboxR2

        private void AddEmptyContainerInfo()
        {
            var containerInfo = new ContainerInfo(Containers.MainObject);
            Containers.ContainerInfo.Add(containerInfo);
            SelectedContainerInfo = containerInfo;
            // The count is refreshed on each add so that ContainerQuantity matches the list.
            UpdateContainerInfoCount();
        }

        private void DeleteContainerInfo()
        {
            if (SelectedContainerInfo == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // If the list becomes empty, a blank record is added and selected so the editor
                // keeps one row.
                Containers.ContainerInfo.Remove(SelectedContainerInfo);

                if (Containers.ContainerInfo.Count == 0)
                    AddEmptyContainerInfo();
            }

            // This runs even when the user answers No. In that case the count is unchanged.
            UpdateContainerInfoCount();
        }

        private void DeleteAllContainersInfo()
        {
            var result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                Containers.ContainerInfo.Clear();
                // Clearing is followed by one blank selected record, so the list ends with exactly
                // one entry.
                AddEmptyContainerInfo();
                UpdateContainerInfoCount();
            }
        }

        private void ImportExcel()
        {
            var importService = new ContainerExcelImportService();
            // The import service receives the same Containers object and fills it directly.
            importService.ImportFromExcelAndAssingData(Containers);
        }

        public void UpdateContainerInfoCount()
        {
            // Called by the add and delete paths, and public so outside code can resync after
            // other list changes.
            Containers.ContainerQuantity = Containers.ContainerInfo.Count;
        }

        #region local methodes
        private void OnContainerInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the selected record reaches this handler, because the selection setter moves
            // the subscription.
            if (e.PropertyName == nameof(ContainerInfo.ContainerTypeCode))
                CheckContainerTypeCode();

            if (e.PropertyName == nameof(ContainerInfo.ContainerLengthCode))
                OnPropertyChanged(nameof(SelectedContainerSizeCodes));

            if (e.PropertyName == nameof(ContainerInfo.ContainerWidthHeightCode))
                OnPropertyChanged(nameof(SelectedContainerSizeCodes));
        }

        /// <summary>
        /// Вызов окна дочернего справочника с подбором кодов типа записи.
        /// </summary>
        private void LinkContainerTypeCode()
        {
            if (SelectedContainerInfo != null)
            {
                // Unlike CheckContainerTypeCode, this opens the picker without a lookup and leaves
                // the code untouched when the picker is cancelled.
                var documentDate = GTDService.GetDocumentDate(SelectedContainerInfo);
                var containerTypeDict = Dictionarys.GetDictionary(77, documentDate) as sprContainerTypes;

                var result = containerTypeDict.ExecAndGetRec() as sprContainerTypesRec;

                if (result != null)
                {
                    SelectedContainerInfo.ContainerTypeCode = result.Code;
                }
            }
        }

        /// <summary>
        /// Проверка правильности кода типа контейнера.
        /// Если такого кода в справочнике нет, то пользователю будет предложен вызов окна с указанием правильного значения.
        /// </summary>
        private void CheckContainerTypeCode()
        {
            // An empty or null type code is skipped, so clearing the field never opens the picker.
            if (SelectedContainerInfo != null && !String.IsNullOrEmpty(SelectedContainerInfo.ContainerTypeCode))
            {
                var documentDate = GTDService.GetDocumentDate(SelectedContainerInfo);
                var containerTypeDict = Dictionarys.GetDictionary(77, documentDate) as sprContainerTypes;

                // The lookup uses the upper-cased input and, on a match, stores the dictionary's
                // own code, so "ab" is replaced by the record found for "AB".
                var correctTypeRow = containerTypeDict.GetByCode(SelectedContainerInfo.ContainerTypeCode.ToUpper());

                if (correctTypeRow != null)
                {
                    SelectedContainerInfo.ContainerTypeCode = correctTypeRow.Code;
                    return;
                }

                // No match opens the picker. Cancelling it sets the code to an empty string
                // instead of keeping the unmatched text.
                var result = containerTypeDict.ExecAndGetRec() as sprContainerTypesRec;

                if (result != null)
                    SelectedContainerInfo.ContainerTypeCode = result.Code;
                else
                    SelectedContainerInfo.ContainerTypeCode = string.Empty;
            }
        }

        private void TrySetContainerSizeCodes(string codes)
        {
            if (SelectedContainerInfo != null)
            {
                // Empty input clears both codes at once.
                if (String.IsNullOrEmpty(codes))
                {
                    SelectedContainerInfo.ContainerLengthCode = string.Empty;
                    SelectedContainerInfo.ContainerWidthHeightCode = string.Empty;
                }
                else
                {
                    var enteredCodesQ = codes.Count();

                    // Input longer than two characters throws, so the bound input mask must limit
                    // the field to two characters.
                    if (enteredCodesQ > 2)
                        throw new InvalidOperationException("Проверьте маску поля. Некорректное исопльзование свойства SelectedContainerSizeCodes, оно должно принимать только от 0 до 2 символов");

                    var documentDate = GTDService.GetDocumentDate(SelectedContainerInfo);
                    var containerLengthsDict = Dictionarys.GetDictionary(75, documentDate) as sprContainerLengths;
                    var containerHeightsWidthsDict = Dictionarys.GetDictionary(76, documentDate) as sprContainerHeightsWidths;

                    // Example "AB": 'A' is looked up as a length code and 'B' as a width/height
                    // code. If either is missing, the picker opens with "AB" for preselection and
                    // the method returns early. If 'A' matches but 'B' does not, the length code
                    // is already stored before the picker opens.
                    if (enteredCodesQ == 2)
                    {
                        var lengthResult = containerLengthsDict.GetByCode(codes[0].ToString());

                        if (lengthResult == null)
                        {
                            LinkContainerSizeCodes(codes);
                            return;
                        }

                        SelectedContainerInfo.ContainerLengthCode = lengthResult.Code;

                        var widthHeightResult = containerHeightsWidthsDict.GetByCode(codes[1].ToString());

                        if (widthHeightResult == null)
                        {
                            LinkContainerSizeCodes(codes);
                            return;
                        }

                        SelectedContainerInfo.ContainerWidthHeightCode = widthHeightResult.Code;
                    }
                    else if (enteredCodesQ == 1)
                    {
                        // A single character always goes to the picker, preselected as the length.
                        LinkContainerSizeCodes(codes);
                    }

                    // Re-announcing makes the bound field show the codes actually stored, which
                    // can differ from the typed text.
                    OnPropertyChanged(nameof(SelectedContainerSizeCodes));
                }
            }
        }


        /// <summary>
        /// Открытие окна дочернего справочника с подбором размеров контейнера.
        /// </summary>
        private void LinkContainerSizeCodes(string sizeCodes)
        {
            // The picker is filled with both full dictionaries for the record's document date. The
            // first character of sizeCodes preselects a length and the second a width/height; an
            // empty string preselects nothing.
            var documentDate = GTDService.GetDocumentDate(SelectedContainerInfo);
            var containerLengthsDict = Dictionarys.GetDictionary(75, documentDate) as sprContainerLengths;
            var containerHeightsWidthsDict = Dictionarys.GetDictionary(76, documentDate) as sprContainerHeightsWidths;

            string lengthCode = null;
            string widthHeightCode = null;

            if (sizeCodes.Length == 1)
            {
                lengthCode = sizeCodes[0].ToString();
            }
            else if (sizeCodes.Length > 1)
            {
                lengthCode = sizeCodes[0].ToString();
                widthHeightCode = sizeCodes[1].ToString();
            }

            var viewModel = new ContainerSizesDictionaryViewModel(containerHeightsWidthsDict.GetAll(), containerLengthsDict.GetAll(), lengthCode, widthHeightCode);
            var appForm = new ContainerSizesDictionaryWindow(viewModel);

            var result = appForm.ShowDialog();

            // Only a true result writes back. This relies on the picker's OK, whose command needs
            // both selections, so neither is null. Other results leave the record unchanged.
            if (result == true)
            {
                SelectedContainerInfo.ContainerLengthCode = viewModel.SelectedLength.Code;
                SelectedContainerInfo.ContainerWidthHeightCode = viewModel.SelectedWidthHeight.Code;
            }
        }

        #endregion local methods

        #endregion SearchWithSuggestionboxR2

        #region INotifyPropertyChanged Members

        public void Subscribe()
        {
            // The shared settings object keeps this handler until Unsubscribe removes it, and each
            // Subscribe call attaches it once more.
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
        }

        public void Unsubscribe()
        {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the AllowLowerCase setting changes casing. Until it changes, CharacterCasing
            // keeps its default, Normal.
            if (e.PropertyName == "AllowLowerCase")
                SetCharacterCasing();
        }

        private void SetCharacterCasing()
        {
            var result = AppData.Properties.PrintProperty.GetCharacterCasing();

            CharacterCasing = result;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
