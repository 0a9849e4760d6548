/*
 * Backs an editor for the DocG40 records of one G40 object. It exposes that list, the current
 * record and the grid's multi-selection for binding, and routes each user action through a
 * RelayCommand. The constructor adopts G40.List as DocG40List and makes sure there is a selected
 * record, either the first one or a new blank one. Add, remove and reorder actions change
 * DocG40List in place. Copy-to-all and bulk-delete actions clone records with Assign and match
 * them against other goods of the parent GTD or KTS2 by comparing twelve fields. Lookup actions
 * load a dictionary for the document date, then either resolve typed text directly or fall back to
 * the dictionary's picker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.KTS;

namespace Broker.GTD.R2.G40Components.ViewModels
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Setters raise PropertyChanged for the bound view. The selection used by the bulk commands
    /// arrives through the publicly settable SelectedItemsRaw.
    /// </summary>
    public class eG40_R2ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor as a G40ExcelImportService. ImportFromExcel is its only user
        /// here.
        /// </summary>
        private readonly IG40ExcelImportService _excelImportService;
        #region DataRegion

        /// <summary>
        /// Backing storage for G40. It is declared as a private auto-property but is used only by
        /// the G40 property below, like a plain field.
        /// </summary>
        private G40 _g40 { get; set; }
        /// <summary>
        /// The G40 being edited. The cross-goods commands expect its MainObject to be a GTDGoody,
        /// whose own MainObject is a GTD or KTS2.
        /// </summary>
        public G40 G40
        {
            get { return _g40; }
            set
            {
                // Assigning a value that compares equal raises no notification.
                if (_g40 == value)
                    return;
                _g40 = value;
                OnPropertyChanged("G40");
            }
        }

        private BindingList<DocG40> _docG40List;
        /// <summary>
        /// After construction this is the same instance as G40.List, so adding or removing here
        /// changes the G40 directly.
        /// </summary>
        public BindingList<DocG40> DocG40List
        {
            get { return _docG40List; }
            set
            {
                if (_docG40List == value)
                    return;
                _docG40List = value;
                OnPropertyChanged("DocG40List");
            }
        }

        private DocG40 _selectedDocG40;
        public DocG40 SelectedDocG40
        {
            get { return _selectedDocG40; }
            set
            {
                if (value == _selectedDocG40) return;
                _selectedDocG40 = value;
                // Clearing the manual choice lets IsSTZExpaned fall back to whether the new record
                // has STZ data, so an expand or collapse made for one record does not carry over
                // to the next. Both names are raised so the view rereads both.
                _isSTZExpandedManualTrigger = null;
                OnPropertyChanged("SelectedDocG40");
                OnPropertyChanged("IsSTZExpaned");
            }
        }

        /// <summary>
        /// Null means the user has made no choice for the current selection. True or false is the
        /// user's explicit expand or collapse.
        /// </summary>
        private bool? _isSTZExpandedManualTrigger;
        public bool IsSTZExpaned
        {
            get
            {
                // Example: with no manual choice and a selected record whose IsEmptySTZ() is
                // false, this returns true. With no selection it returns false.
                return _isSTZExpandedManualTrigger ?? (SelectedDocG40 != null && !SelectedDocG40.IsEmptySTZ());
            }
            set
            {
                // The first assignment after a selection change is always stored, because null
                // differs from both true and false.
                if (_isSTZExpandedManualTrigger == value) return;
                _isSTZExpandedManualTrigger = value;
                OnPropertyChanged("IsSTZExpaned");
            }
        }

        private bool _isCodeCustomFocused;
        public bool IsCodeCustomFocused
        {
            get
            {
                return _isCodeCustomFocused;
            }
            set
            {
                // Pulses the flag: it is set true and announced, then reset to false and announced
                // again. Each later request therefore produces a fresh change to true. Assigning
                // false does nothing.
                if (value)
                {
                    
                    _isCodeCustomFocused = true;
                    OnPropertyChanged("IsCodeCustomFocused");
                    _isCodeCustomFocused = false;
                    OnPropertyChanged("IsCodeCustomFocused");
                }
            }
        }

        
        /// <summary>
        /// Starts as an empty list, so the bulk commands see no selection until something is
        /// assigned. Items that are not DocG40 are ignored by SelectedItems.
        /// </summary>
        public IList<object> SelectedItemsRaw { get; set; } = new List<object>();

        public IEnumerable<DocG40> SelectedItems
        {
            // Re-evaluated on every enumeration, so it reflects the raw list at that moment. The
            // bulk commands snapshot it with ToList before changing any collection.
            get { return SelectedItemsRaw.OfType<DocG40>(); }
        }
        #endregion
        #region CommandsRegion

        /// <summary>
        /// All commands are get-only and assigned once in the constructor. Each is a RelayCommand
        /// that ignores its parameter, except the Enter variants below.
        /// </summary>
        public ICommand AddNewDocG40Command { get; }

        public ICommand RemoveSelectedDocG40Command { get; }

        public ICommand RemoveAllCommand { get; }

        public ICommand ExcelImportCommand { get; }

        public ICommand OpenInstructionCommand { get; }

        public ICommand ChooseCountryCommand { get; }
        public ICommand ChooseUnitsCommand { get; }
        public ICommand ChooseCustomsCommand { get; }

        public ICommand ChooseDocCodeCommand { get; }

        public ICommand ListNavigationUpCommand { get; }
        public ICommand ListNavigationDownCommand { get; }
        public ICommand CopyItemsCommand { get; }
        public ICommand CopyItemsToAllCommand { get; }
        public ICommand ItemsPasteCommand { get; }
        public ICommand SimillarItemsDeleteCommand { get; }
        public ICommand ItemsCopyOneToAllCommand { get; }
        public ICommand DeleteItemsFromListGoodiesCommand { get; }

        /// <summary>
        /// These cast their command parameter to string and pass it as typed text to resolve first.
        /// A null parameter leads straight to the picker.
        /// </summary>
        public ICommand ChooseCustomsEnterCommand { get; }
        public ICommand ChooseDocCodeEnterCommand { get; }
        public ICommand ChooseCountryEnterCommand { get; }
        public ICommand ChooseUnitsEnterCommand { get; }

        public ICommand ChooseNDSRateForSelectedCommand { get; }

        #endregion

        /// <summary>
        /// Order matters here. G40 must be set before G40.List is read, and AddNewEmptyDocG40 needs
        /// both DocG40List and G40.MainObject. A non-null g40 is required.
        /// </summary>
        public eG40_R2ViewModel(G40 g40)
        {
            #region CommandsRegion

            this.G40 = g40;
            DocG40List = G40.List;
            // Ensures the editor opens with at least one record and a selected one.
            if (DocG40List.Count == 0)
            {
                AddNewEmptyDocG40();
            }
            else
            {
                SelectedDocG40 = DocG40List.First();
            }

            _excelImportService = new G40ExcelImportService();
            AddNewDocG40Command = new RelayCommand(param => AddNewEmptyDocG40());
            RemoveSelectedDocG40Command = new RelayCommand(param => RemoveSelectedDocG40());
            RemoveAllCommand = new RelayCommand(param => RemoveAll());
            ExcelImportCommand = new RelayCommand(param => ImportFromExcel());
            CopyItemsCommand = new RelayCommand(param => ItemsCopy());
            CopyItemsToAllCommand = new RelayCommand(param => ItemsCopyToAll());
            ItemsPasteCommand = new RelayCommand(param => ItemsPaste());
            SimillarItemsDeleteCommand = new RelayCommand(prarm => SimillarItemsDelete());
            ItemsCopyOneToAllCommand = new RelayCommand(prarm => ItemsCopyOneToAll());
            DeleteItemsFromListGoodiesCommand = new RelayCommand(param => DeleteItemsFromListGoodies());
            ChooseCountryCommand = new RelayCommand(param => ChooseCountry());
            ChooseCountryEnterCommand = new RelayCommand(param => ChooseCountry((string)param));
            ChooseCustomsCommand = new RelayCommand(param => ChooseCustoms());
            ChooseCustomsEnterCommand = new RelayCommand(param => ChooseCustoms((string)param));
            ChooseUnitsCommand = new RelayCommand(param => ChooseUnits());
            ChooseUnitsEnterCommand = new RelayCommand(param => ChooseUnits((string)param));
            ChooseDocCodeCommand = new RelayCommand(param => ChooseDocCode());
            ChooseDocCodeEnterCommand = new RelayCommand(param => ChooseDocCode((string)param));
            ListNavigationUpCommand = new RelayCommand(param => DocG40ListNavigationUp());
            ListNavigationDownCommand = new RelayCommand(param => DocG40ListNavigationDown());
            OpenInstructionCommand = new RelayCommand(param => OpenInstruction());
            ChooseNDSRateForSelectedCommand = new RelayCommand(param => ChooseNDSRateForSelected());


            #endregion
        }

        
        /// <summary>
        /// Each new record is owned by G40.MainObject and gets the default document code. It is
        /// appended at the end and becomes the selection, which resets the STZ expand state. It
        /// then asks the view to focus via IsCodeCustomFocused.
        /// </summary>
        private void AddNewEmptyDocG40()
        {
            var newDocG40 = new DocG40(G40.MainObject);
            SetDocG40_DocumentCode_DefaultValues(newDocG40);
            DocG40List.Add(newDocG40); 
            SelectedDocG40 = newDocG40;
            IsCodeCustomFocused = true;
        }

        private void SetDocG40_DocumentCode_DefaultValues(DocG40 docG40)
        {
            // GTDService picks the default code for this record, and its Code and Name are applied
            // together.
            sprDocumentCodeRec rec = GTDService.GetDefaultG40DocumentCode(docG40);
            docG40.ApplyDefaultDocCode(rec.Code, rec.Name);
        }

        /// <summary>
        /// Applies the default document code only to a record the user has otherwise filled in:
        /// DocCode and DocName are both blank, while CodeCustom, DocNumber and GoodNumber are
        /// filled and DocDate is set. Example: a row with those four filled but no code or name
        /// gets the default; a row missing DocNumber is left alone.
        /// </summary>
        public void SetDocG40DefaultValuesIfNeeded()
        {
            if (SelectedDocG40 == null)
                return;

            // DateTime.MinValue is treated as an unset date throughout this class.
            if (String.IsNullOrWhiteSpace(SelectedDocG40.DocCode) &&
                String.IsNullOrWhiteSpace(SelectedDocG40.DocName) &&
                !String.IsNullOrWhiteSpace(SelectedDocG40.CodeCustom) &&
                !String.IsNullOrWhiteSpace(SelectedDocG40.DocNumber) &&
                !String.IsNullOrWhiteSpace(SelectedDocG40.GoodNumber) &&
                SelectedDocG40.DocDate != DateTime.MinValue)
            {
                SetDocG40_DocumentCode_DefaultValues(SelectedDocG40);
            }
        }

        /// <summary>
        /// After confirmation, removes the selected record and selects the first remaining one. If
        /// it was the only record, the list is cleared and a fresh blank record is added so the
        /// list is not left empty.
        /// </summary>
        private void RemoveSelectedDocG40()
        {
            if (MessageBox.Show(
                "Вы действительно хотите удалить выделенную запись?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // Count > 1 ensures First() still has a record after the removal.
            if (DocG40List.Count > 1)
            {
                DocG40List.Remove(SelectedDocG40);
                SelectedDocG40 = DocG40List.First();
                IsCodeCustomFocused = true;
            }
            else
            {
                DocG40List.Clear();
                AddNewEmptyDocG40();
            }
        }

        private void RemoveAll()
        {
            if (MessageBox.Show(
                "Вы действительно хотите удалить все записи?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // Clearing and then re-adding one blank record keeps a selection and a row to edit.
            DocG40List.Clear();
            AddNewEmptyDocG40();
        }

        private void ImportFromExcel()
        {
            // The import works on G40 directly, not on DocG40List. ReCalcStringValue is then
            // called on the G40, and selection moves to the first record.
            _excelImportService.ImportAndSet(G40);
            G40.ReCalcStringValue();
            SelectedDocG40 = DocG40List.First();
        }

        
        /// <summary>
        /// Replaces the application-wide AppData.Buffer with separate DocG40 instances that have a
        /// null owner and are filled by Assign. Because SelectedItems comes from OfType, an empty
        /// selection still replaces the buffer with an empty list.
        /// </summary>
        private void ItemsCopy()
        {
            if(SelectedItems != null)
            {
                List<object> buff = new List<object>();
                foreach (var item in SelectedItems)
                {
                    var obj = new DocG40(null);
                    obj.Assign(item);
                    buff.Add(obj);
                }
                AppData.Buffer = buff;
            }
        }

        /// <summary>
        /// Copies the selected records to every goods item in the parent GTD's Goodys. A target
        /// that already holds a record equal on the twelve compared fields is skipped for that
        /// record.
        /// </summary>
        private void ItemsCopyToAll()
        {

            // Returns unless G40.MainObject.MainObject is a GTD, so a KTS2 parent is not handled
            // by this command.
            if (SelectedItems == null && !(G40.MainObject is GTDGoody) || !(G40.MainObject.MainObject is GTD))
                return;
        

            if (MessageBox.Show(
                    "Копировать выбранные документы  на все дополнительные наименования?",
                    "Продолжить?", 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Question) != MessageBoxResult.Yes) 
                return;

            // Snapshot of the selection, taken before any target list changes.
            List<DocG40> g40List = SelectedItems.ToList();

            //пробегаемся по добавочным наименованиям 
            (G40.MainObject.MainObject as GTD).Goodys.ToList().ForEach(s =>
            {
                // BeginLoad and EndLoad bracket the additions on each target's g40. The finally
                // block makes EndLoad run even if Assign or Add throws.
                s.g40.BeginLoad();
                try
                {
                   foreach (var o in g40List.Where(obj => obj != null))
                    {
                        // The clone is owned by the target item s and is checked against s's
                        // existing records before being added.
                        var docG40 = new DocG40(s);
                        docG40.Assign(o);
                        // Duplicate test over twelve fields: SupplementaryGoodsQuantity is
                        // compared with Equals, all others with ==. Example: a selected record
                        // that differs from an existing one only in NetWeight is still added.
                        if (!s.g40.List.Any(d2 => docG40.CodeCustom == d2.CodeCustom
                                                  && docG40.DocDate == d2.DocDate
                                                  && docG40.DocNumber == d2.DocNumber
                                                  && docG40.GoodNumber == d2.GoodNumber
                                                  && docG40.CountryCustom == d2.CountryCustom
                                                  && docG40.DocCode == d2.DocCode
                                                  && docG40.DopSostav == d2.DopSostav
                                                  && docG40.DocName == d2.DocName
                                                  && docG40.CustomsCost == d2.CustomsCost
                                                  && docG40.NetWeight == d2.NetWeight
                                                  && docG40.NetWeightQuantity == d2.NetWeightQuantity
                                                  && docG40.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity)
                                                  ))
                            s.g40.List.Add(docG40);
                    }
                }
                finally
                {
                    s.g40.EndLoad();
                }
            });

        }




        /// <summary>
        /// Выставить одну и ту же ставку НДС для выбранных строк в диалоге
        /// </summary>
        private void ChooseNDSRateForSelected()
        {
            if (SelectedItems == null)
                return;

            // SelectedItems already yields only DocG40, so OfType here only materializes the list.
            var selected = SelectedItems.OfType<DocG40>().ToList();
            if (!selected.Any())
                return;
            var goody = G40.MainObject as GTDGoody;
            if (goody == null)
                return;
            // The dialog is offered only for a GTDGoody whose g37 has G37_1 equal to "40" and
            // G37_2 equal to "77" or "78". Every other combination exits without a message.
            if (goody.g37.G37_1 != "40")
                return;
            if (goody.g37.G37_2 != "77" && goody.g37.G37_2 != "78")
                return;

            // Берём только рассчитываемые строки с непустой датой
            var calculable = selected
                .Where(s => s.IsCalculatable && s.DocDate != DateTime.MinValue)
                .ToList();

            if (!calculable.Any())
            {
                MessageBox.Show(
                    "Среди выбранных строк нет ни одной, отмеченной для расчета в графе 47.",
                    "Информация",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // Определяем период по первой рассчитываемой строке
            var firstDate = calculable[0].DocDate;
            // Rows dated on or after the fixed cutoff belong to the new period. The period of the
            // first calculable row decides which rate set the dialog shows.
            var isNewPeriod = firstDate >= new DateTime(2026, 1, 1);

            // Проверяем, что все выбранные строки из одного периода
            var hasDifferentPeriods = calculable.Any(s =>
                (s.DocDate >= new DateTime(2026, 1, 1)) != isNewPeriod);

            // Example: if the first calculable row is after the cutoff and another is before it,
            // that row gives false != true, so the mixed selection is rejected with a message.
            if (hasDifferentPeriods)
            {
                MessageBox.Show(
                    "Выбранные строки относятся к разным периодам (до и после 01.01.2026). " +
                    "Выберите строки одного периода.",
                    "Информация",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // Labels and values for both rates are taken from the first calculable row only.
            var first = calculable[0];

            // Открываем диалог со ставками для выбранного периода
            var window = new SelectNDSG40Window(
                first.BaseNdsLabel,
                first.ReducedNdsLabel,
                first.BaseNdsValue,
                first.ReducedNdsValue,
                isNewPeriod
            );
            // Cancelling, closing, or confirming without a rate leaves every row untouched.
            bool? result = window.ShowDialog();
            if (result != true || window.SelectedRate == null)
                return;

            // The one chosen rate goes to every calculable row. Selected rows that are not
            // calculable or have no date keep their rate.
            foreach (var item in calculable)
            {
                // Обновляем ставку без полного пересчёта G47
                item.UpdateNDSRateWithoutRecalcG47(window.SelectedRate.Value);
            }
        }



        #region InnerCopyPaste
        /// <summary>
        /// Reads whatever AppData.Buffer holds. Anything that is not an IList&lt;object&gt;, and
        /// any non-DocG40 item in it, is ignored. Each pasted record is a new clone owned by
        /// G40.MainObject and appended with no duplicate check and no selection change, so pasting
        /// twice adds the records twice.
        /// </summary>
        private void ItemsPaste()
        {
            if (AppData.Buffer is IList<object> source)
                foreach (var item in source)
                {
                    if (item is DocG40 docG40)
                    {
                        var newdocG40 = new DocG40(G40.MainObject);
                        newdocG40.Assign(docG40);
                        DocG40List.Add(newdocG40);
                    }
                }
        }
        #endregion
        /// <summary>
        /// Removes, from each goods item in the parent GTD's Goodys and ListGoodys, the first
        /// record that matches each selected record on the twelve fields.
        /// </summary>
        private void SimillarItemsDelete()
        {
            if (SelectedItems == null && !(G40.MainObject is GTDGoody) || !(G40.MainObject.MainObject is GTD))
                return;

            

            if (MessageBox.Show(
                    "Удалить выбранные документы со всех дополнительных наименований?",
                    "Продолжить?", 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Question) != MessageBoxResult.Yes) 
                return;

            List<DocG40> g40List = SelectedItems.ToList();

            var goodys = new List<GTDGoody>();
            // Either collection may be null. The { } pattern skips a null collection instead of
            // adding it.
            if((G40.MainObject.MainObject as GTD).Goodys is { } goodysGoodys)
                goodys.AddRange(goodysGoodys);
            if ((G40.MainObject.MainObject as GTD).ListGoodys is { } goodysListGoodys)
                goodys.AddRange(goodysListGoodys);



            //пробегаемся по добавочным наименованиям 
            goodys.ForEach(s =>
            {
                s.g40.BeginLoad();
                try
                {
                    foreach (var o in g40List.Where(obj => obj != null))
                    {
                        // This clone only serves as the comparison key and is never added to any
                        // list.
                        var docG40 = new DocG40(G40.MainObject);
                        docG40.Assign(o);
                        // FirstOrDefault finds a single match, so a target holding two identical
                        // copies of a selected record keeps one of them.
                        var docToRemove = s.g40.List.FirstOrDefault(d2 => docG40.CodeCustom == d2.CodeCustom
                                                                                && docG40.DocDate == d2.DocDate
                                                                                && docG40.DocNumber == d2.DocNumber
                                                                                && docG40.GoodNumber == d2.GoodNumber
                                                                                && docG40.CountryCustom == d2.CountryCustom
                                                                                && docG40.DocCode == d2.DocCode
                                                                                && docG40.DopSostav == d2.DopSostav
                                                                                && docG40.DocName == d2.DocName
                                                                                && docG40.CustomsCost == d2.CustomsCost
                                                                                && docG40.NetWeight == d2.NetWeight
                                                                                && docG40.NetWeightQuantity == d2.NetWeightQuantity
                                                                                && docG40.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity));
                        if (docToRemove != null)
                            s.g40.List.Remove(docToRemove);
                    }
                }
                finally
                {
                    s.g40.EndLoad();
                }
            });

        }



        /// <summary>
        /// Copies the selected records onto the list goods whose TotalGoodyID equals this goods
        /// item's ID, skipping duplicates on the twelve fields. Unlike the other cross-goods
        /// commands, this one accepts a KTS2 parent as well as a GTD.
        /// </summary>
        private void ItemsCopyOneToAll()
        {
            if (SelectedItems == null && !(G40.MainObject is GTDGoody))
                return;

            var mainGoody = G40.MainObject as GTDGoody;
            if (mainGoody == null)
                return;


            List<GTDGoody> goodysChildOnly;
            // Any parent other than GTD or KTS2 throws before the confirmation dialog is shown.
            if(mainGoody.MainObject is GTD gtd)
                goodysChildOnly = gtd.ListGoodys.ToList();
            else if(mainGoody.MainObject is KTS2 kts2)
                goodysChildOnly = kts2.ListGoodys.Cast<GTDGoody>().ToList();
            else
                throw new Exception("Не удалось скопировать. EG40_R2ViewModel.ItemsCopyOneToAll()");


            if (MessageBox.Show(
                    "Копировать выбранные документы  на списочные товары?",
                    "Продолжить?",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

           var g40List = SelectedItems.ToList();


            // Example: with mainGoody.ID equal to 5, only list goods with TotalGoodyID 5 receive
            // copies.
            goodysChildOnly.Where(s => s.TotalGoodyID == mainGoody.ID)
                .ToList().ForEach(goody =>
            {
                // The duplicate filter is materialized by ToList before any copy is added to a
                // target. If the target lacks a record, two identical selected records are both
                // added.
                g40List.Cast<DocG40>()
                    .Where(s => !goody.g40.List.Any(d2 => s.CodeCustom == d2.CodeCustom
                                           && s.DocDate == d2.DocDate
                                           && s.DocNumber == d2.DocNumber
                                           && s.GoodNumber == d2.GoodNumber
                                           && s.CountryCustom == d2.CountryCustom
                                           && s.DocCode == d2.DocCode
                                           && s.DopSostav == d2.DopSostav
                                           && s.DocName == d2.DocName
                                           && s.CustomsCost == d2.CustomsCost
                                           && s.NetWeight == d2.NetWeight
                                           && s.NetWeightQuantity == d2.NetWeightQuantity
                                           && s.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity))).ToList()
                    .ForEach(s =>
                    {
                        var docG40 = new DocG40(goody);
                        docG40.Assign(s);
                        goody.g40.List.Add(docG40);
                    });
            });
        }





        /// <summary>
        /// Only for a goods item with IsTotalGoody set. It removes matching records from its list
        /// goods, those whose TotalGoodyID equals its ID, and then removes the selected records
        /// from this item's own g40 list.
        /// </summary>
        private void DeleteItemsFromListGoodies()
        {   


            if (SelectedItems == null && !(G40.MainObject is GTDGoody) || !(G40.MainObject.MainObject is GTD))
                return;

            if ((G40.MainObject as GTDGoody) is not { IsTotalGoody: true } gtdGoody) 
                return;
            
            if (MessageBox.Show(
                "Удалить выбранные документы с товаров списка?",
                "Продолжить?",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            var g40List = SelectedItems.ToList();

            var remlist = new List<DocG40>();


            (G40.MainObject.MainObject as GTD)!.ListGoodys.Where(s => s.TotalGoodyID == gtdGoody.ID).ToList().ForEach(s =>
            {        
                s.g40.BeginLoad();
                try
                {
                    foreach (var o in g40List.Where(obj => obj != null))
                    {
                        var newDoc = new DocG40(G40.MainObject);
                        newDoc.Assign(o);
                        var docToRemove = s.g40.List.FirstOrDefault(d2 => newDoc.CodeCustom == d2.CodeCustom
                                                && newDoc.DocDate == d2.DocDate
                                                && newDoc.DocNumber == d2.DocNumber
                                                && newDoc.GoodNumber == d2.GoodNumber
                                                && newDoc.CountryCustom == d2.CountryCustom
                                                && newDoc.DocCode == d2.DocCode
                                                && newDoc.DopSostav == d2.DopSostav
                                                && newDoc.DocName == d2.DocName
                                                && newDoc.CustomsCost == d2.CustomsCost
                                                && newDoc.NetWeight == d2.NetWeight
                                                && newDoc.NetWeightQuantity == d2.NetWeightQuantity
                                                && newDoc.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity));
                        if (docToRemove != null)
                            s.g40.List.Remove(docToRemove);
                        // Each selected record is queued once per list goods item, whether or not
                        // a match was found there. Distinct below collapses the repeats.
                        remlist.Add(o);
                    }
                }
                finally
                {
                    s.g40.EndLoad();
                }
            });
            // The selected instances are removed from gtdGoody's own list only after all list
            // goods are processed. With no matching list goods, remlist stays empty and nothing is
            // removed here.
            foreach(var rm in remlist.Distinct())
            {
                gtdGoody.g40.List.Remove(rm);
            }

            remlist.Clear() ; 
        }


















        private void OpenInstruction()
        {
            // Passes the G40 and the key "g40" to Helper.OpenInstruction.
            Helper.OpenInstruction(G40, "g40");
        }

       

        /// <summary>
        /// These are the only document codes ChooseDocCode offers. The dictionary is filtered
        /// through codeFilter, and typed text is resolved only when it is one of these.
        /// </summary>
        private static readonly HashSet<string> codesToKeep = new()
                                        {
                                            "09013",
                                            "09035",
                                            "09036",
                                            "09037",
                                            "09999",
                                            "10060"
                                        };

        /// <summary>
        /// Keeps a record only when it is a sprDocumentCodeRec whose Code is in codesToKeep.
        /// Records of other types are dropped.
        /// </summary>
        private static readonly Predicate<BaseDictionaryRecord> codeFilter = rec =>
               rec is sprDocumentCodeRec code && codesToKeep.Contains(code.Code);

        /// <summary>
        /// Typed text is tried first as a code, and a hit writes its CodeLat2 straight into
        /// CountryCustom. Empty or unknown text, or a text miss, calls the dictionary's Exec with
        /// the selected record. If the dictionary is not an sprCountry, nothing happens.
        /// </summary>
        private void ChooseCountry(string enteredText = null)
        {
            if (SelectedDocG40 == null)
                return;

            // The dictionary is requested for the date GTDService derives from G40, so lookups
            // follow that document's date.
            DateTime dt = GTDService.GetDocumentDate(G40);
            //id=1, IdPodr=570
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(1, 570, dt);

            if (dict is sprCountry dictCounty)
            {
                if (!String.IsNullOrEmpty(enteredText)) // тогда ищем по буквенному коду
                {
                    sprCountryRec recFinded =
                        dictCounty.GetCountryByCode(enteredText);
                    if (recFinded != null)
                    {
                        SelectedDocG40.CountryCustom = recFinded.CodeLat2;
                        return;
                    }
                }
                dictCounty.Exec(SelectedDocG40);
            }
        }

        /// <summary>
        /// Same pattern as ChooseCountry: a found customs record writes its CustomsCode into
        /// CodeCustom; otherwise Exec receives the selected record.
        /// </summary>
        private void ChooseCustoms(string enteredText = null)
        {
            if (SelectedDocG40 == null)
                return;

            DateTime dt = GTDService.GetDocumentDate(G40);
            //id=14, IdPodr=570
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(14, 570, dt);

            if (dict is sprCustoms dictCustoms)
            {
                if (!String.IsNullOrEmpty(enteredText)) // тогда ищем по буквенному коду
                {
                    sprCustomsRec recFinded =
                        dictCustoms.GetCustomsByCode(enteredText);
                    if (recFinded != null)
                    {
                        SelectedDocG40.CodeCustom = recFinded.CustomsCode;
                        return;
                    }
                }
                dictCustoms.Exec(SelectedDocG40);
            }
        }

        /// <summary>
        /// Typed text is resolved only when it is in codesToKeep. Otherwise the picker is called
        /// with null, and the record it returns supplies DocName and DocCode.
        /// </summary>
        private void ChooseDocCode(string enteredText = null)
        {
            if (SelectedDocG40 == null)
                return;

            DateTime dt = GTDService.GetDocumentDate(G40);
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(33, dt, codeFilter);

            if (dict is sprDocumentCode dictCode)
            {
                if (!String.IsNullOrEmpty(enteredText) && codesToKeep.Contains(enteredText)) // тогда ищем по коду
                {
                    sprDocumentCodeRec recFinded =
                        dictCode.GetDocumentCodeByCode(enteredText);

                    if (recFinded != null)
                    {
                        SelectedDocG40.DocName = recFinded.Name;
                        SelectedDocG40.DocCode = recFinded.Code;
                        return;
                    }
                }

                object result = dictCode.ExecAndGetRec(null);
                // A null or non-sprDocumentCodeRec result leaves both fields unchanged.
                if (result is sprDocumentCodeRec dictDocCode)
                {
                    SelectedDocG40.DocName = dictDocCode.Name;
                    SelectedDocG40.DocCode = dictDocCode.Code;
                }
            }
        }

        /// <summary>
        /// Works on SupplementaryGoodsQuantity.Unit rather than on the record. A found code is
        /// written to Unit.Code only, and the picker receives the Unit object.
        /// </summary>
        private void ChooseUnits(string enteredText = null)
        {
            if (SelectedDocG40 == null)
                return;

            DateTime dt = GTDService.GetDocumentDate(G40);
            //id=2
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(2, dt);
            if (dict is sprUnits dictUnits)
            {
                if (!String.IsNullOrEmpty(enteredText)) // тогда ищем по буквенному коду
                {
                    sprUnitsRec recFinded = dictUnits.GetUnitByCode(enteredText);
                    if (recFinded != null)
                    {
                        SelectedDocG40.SupplementaryGoodsQuantity.Unit.Code = recFinded.Code;
                        return;
                    }
                }
                dictUnits.Exec(SelectedDocG40.SupplementaryGoodsQuantity.Unit);
            }
        }

        private void DocG40ListNavigationUp()
        {
            if (SelectedDocG40 == null)
                return;
            // Moves the selected record one place up by removing and reinserting it, then sets it
            // as SelectedDocG40 again. Example: the row at index 2 moves to index 1; at index 0
            // nothing moves.
            int index = DocG40List.IndexOf(SelectedDocG40);

            if (index > 0)
            {
                var doc = DocG40List[index];
                DocG40List.RemoveAt(index);
                DocG40List.Insert(index - 1, doc);
                SelectedDocG40 = doc;
            }
        }

        private void DocG40ListNavigationDown()
        {
            if (SelectedDocG40 == null)
                return;
            int index = DocG40List.IndexOf(SelectedDocG40);

            // Moves the selected record one place down the same way. At the last index nothing
            // moves.
            if (index < DocG40List.Count - 1)
            {
                var doc = DocG40List[index];
                DocG40List.RemoveAt(index);
                DocG40List.Insert(index + 1, doc);
                SelectedDocG40 = doc;
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifications use string names, so each literal in the setters must match its property
        /// exactly, including IsSTZExpaned as spelled.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
