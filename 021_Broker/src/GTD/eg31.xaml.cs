/*
 * Edits one goods-item block (a `G31`) of a declaration inside a layered editor. Setting
 * `DataSource` runs `DataSourceChanged`, which binds the summary editors on this control to the
 * item and its sub-objects. It also picks bindings and number formats from the `Resolution` of the
 * owning document and builds the two R2 view models. Clicking a link, double-clicking, pressing F2
 * or focusing a summary area opens a detailed editor as a new layer through the `LayerManager`
 * kept in `Tag`. The R2 variant of that editor is used when the owning GTD has `Resolution` 2. The
 * marking-code section adds, deletes, clears and imports entries of `G31_10.CIM` from the
 * clipboard after checking them, and `CharacterCasing` follows a print setting through an event
 * subscription that is removed on unload.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.R2;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.Service;
using CommonControl;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Sector.Core;

namespace Broker.GTD
{
    public partial class eG31
    {
        #region static class variables

        /// <summary>
        /// Holds the view model built from `G31_13` in `DataSourceChanged`. It stays null until the
        /// first `DataSource` arrives, and each later `DataSource` replaces it with a new instance.
        /// </summary>
        public static DependencyProperty G31_13ViewModelProperty = DependencyProperty.Register(
            "G31_13ViewModel",
            typeof(Broker.GTD.R2.G31Components.ViewModels.G31_13_R2ViewModel),
            typeof(eG31),
            new PropertyMetadata(null))!;

        /// <summary>
        /// Holds the view model built from `G31_10` in `DataSourceChanged`. Like the `G31_13` one,
        /// it is null until a `DataSource` is set and is recreated on every change.
        /// </summary>
        public static DependencyProperty G31_10ViewModelProperty = DependencyProperty.Register(
            "G31_10ViewModel",
            typeof(Broker.GTD.R2.G31Components.ViewModels.G31_10_R2ViewModel),
            typeof(eG31),
            new PropertyMetadata(null))!;

        /// <summary>
        /// Typed access to the dependency property; XAML bindings and code read the same stored
        /// value, and the getter returns null before `DataSourceChanged` has run.
        /// </summary>
        public Broker.GTD.R2.G31Components.ViewModels.G31_13_R2ViewModel? G31_13ViewModel
        {
            get => (Broker.GTD.R2.G31Components.ViewModels.G31_13_R2ViewModel?) GetValue(G31_13ViewModelProperty);
            set => SetValue(G31_13ViewModelProperty, value);
        }

        /// <summary>
        /// Typed access to the `G31_10` view model; it is null until `DataSourceChanged` assigns
        /// it.
        /// </summary>
        public Broker.GTD.R2.G31Components.ViewModels.G31_10_R2ViewModel? G31_10ViewModel
        {
            get => (Broker.GTD.R2.G31Components.ViewModels.G31_10_R2ViewModel?) GetValue(G31_10ViewModelProperty);
            set => SetValue(G31_10ViewModelProperty, value);
        }

        /// <summary>
        /// Read only by `canvas31_5_GotKeyboardFocus`. When it is true, the delivery-terms editor
        /// opened there gets `DisableResolutionLogic` set, so it must be set before that editor is
        /// opened.
        /// </summary>
        public bool IsOpenedFromKDTKTS { get; set; } = false;

        /// <summary>
        /// No default value is given in the metadata, so the property starts as null.
        /// `DataSourceChanged` runs on every assignment and throws if null is assigned, so a value
        /// can be set but never cleared.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(G31), typeof(eG31), new PropertyMetadata(DataSourceChanged));

        /// <summary>
        /// Casing passed to the two view models when they are built in `DataSourceChanged`. The
        /// value is an enum, so later changes made by `SetCharacterCasing` are not pushed to view
        /// models that already exist by this code.
        /// </summary>
        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }
        /// <summary>
        /// Defaults to `Normal`; the constructor overwrites it at once from the print settings.
        /// </summary>
        public static DependencyProperty CharacterCasingProperty =
            DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(eG31), new PropertyMetadata(CharacterCasing.Normal));
        #endregion static class variables

        /// <summary>
        /// Each entry is compared with the whole text of one input event in `eDate_TextInput`. A
        /// single digit, dot or hyphen passes, while a composition of more than one character or
        /// any other character is rejected.
        /// </summary>
        private readonly string[] _matchpaternfordateeditor = new string[]{ "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", ".", "-"};

        #region Properties

        public G31 DataSource
        {
            get
            {
                // `as` returns null while no `DataSource` has been set; most callers dereference
                // it with `!`, so they must only run after assignment.
                return GetValue(DataSourceProperty) as G31;
            }

            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        #endregion Properties

        /// <summary>
        /// `InitializeComponent` must run first because every later line touches named elements
        /// from the XAML. The order after it matters too: the casing is set before any
        /// `DataSource`, so the view models get the configured casing rather than the `Normal`
        /// default.
        /// </summary>
        public eG31()
        {
            InitializeComponent();
            // Outside the transition period the TNVED-code label and editor are hidden. `Hidden`
            // rather than `Collapsed` keeps their layout space, so neighbouring elements do not
            // shift.
            if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                lblTnvedCode.Visibility = Visibility.Hidden;
                CodeTNVEDtodateContract.Visibility = Visibility.Hidden;
            }
            // The handler is attached to a static settings object, which keeps a reference to this
            // control; `EG31_Unloaded` detaches it when the control is unloaded.
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            this.Unloaded += EG31_Unloaded;
            SetCharacterCasing();

            // The child controls call back into this control to pick a unit or a country, and both
            // lookups use the date of this control's document.
            G31_15_R2.ChooseUnitCallback = ChooseUnit;
            InvestmentProject_Expander.ChooseCountryCallback = ChooseCountry;
        }
        /// <summary>
        /// Gets the document date from `DataSource`, asks `AppData.Dictionarys` for dictionary 1
        /// valid on that date and runs its search with the given country. The result of `Exec` is
        /// not checked here, so any update is left to the search itself. `DataSource` must already
        /// be set.
        /// </summary>
        public void ChooseCountry(Country country)
        {
            var date = GTDService.GetDocumentDate(DataSource!);
            var search = AppData.Dictionarys.GetDictionary(1, date);
            search.Exec(country);
        }
        /// <summary>
        /// Same flow as `ChooseCountry`, but with dictionary 2 and the current unit, which may be
        /// null and is passed through unchanged.
        /// </summary>
        public void ChooseUnit(Unit? current)
        {
            var date = GTDService.GetDocumentDate(DataSource!);
            var search = AppData.Dictionarys.GetDictionary(2, date);
            search.Exec(current);
        }

        /// <summary>
        /// Reacts only when `AllowLowerCase` changes. Every other print-setting change is ignored,
        /// so the casing is recomputed only when it can differ.
        /// </summary>
        private void PrintProperty_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PrintProperty.AllowLowerCase))
            {
                SetCharacterCasing();
            }
        }

        /// <summary>
        /// Detaches the static-event handler attached in the constructor. If the control is loaded
        /// again later, it is not re-attached by this code.
        /// </summary>
        private void EG31_Unloaded(object sender, RoutedEventArgs e) => 
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;

        /// <summary>
        /// Gets the casing from the print settings and stores it in the dependency property, where
        /// XAML bindings on `CharacterCasing` pick it up.
        /// </summary>
        private void SetCharacterCasing()
        {
            var newCharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
            CharacterCasing = newCharacterCasing;
        }

        /// <summary>
        /// Runs on every assignment of `DataSource` and rebuilds all bindings against the new item.
        /// Setting a binding on a property that already has one replaces it, so switching items
        /// does not leave bindings to the old item behind.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null item is rejected with an exception rather than clearing the editors. The
            // exception surfaces at the code that assigned `DataSource`.
            if (e.NewValue == null)
            {
                throw new Exception("eG31.DataSource не может быть null.");
            }

            var _this = (eG31)sender;
            // Only a `G31` gets through; any other value type reaches the exception at the end of
            // the method.
            if (e.NewValue is G31)
            {
#pragma warning disable IDE0019 // Слияние операторов "switch" и "is"
                G31 __g31;
                Binding __binding;

                __g31 = ((G31)e.NewValue);

                // The summary box for the STZ field is bound in one of two ways. For a goods item
                // whose parent GTD has `Resolution` 2, it shows `g40.StringValueSTZ` one-way. In
                // every other case, including items not owned by a `GTDGoody`, it edits
                // `GoodsSTZ.StringValue` two-way.
                var g31s = __g31.MainObject as GTDGoody;
                if (g31s is not null)
                {
                    var doc = g31s.MainObject as BrokerDataClasses.GTD;
                    if (doc is not null && doc.Resolution == 2)
			        {
                        // One-way because in this mode the value is derived from `g40`; edits are
                        // made in the R2 STZ editor that `eG31_STZ_OpenResolutionTwo` opens.
                        __binding = new Binding(nameof(G40.StringValueSTZ)) 
                            { Source = g31s.g40, Mode = BindingMode.OneWay };
				        _this.eSTZ.SetBinding(BaseEdit.EditValueProperty, __binding);
			        }
			        else
			        {
                        __binding = new Binding(nameof(G31_11.StringValue)) 
                            { Source = __g31.GoodsSTZ, Mode = BindingMode.TwoWay };
				        _this.eSTZ.SetBinding(BaseEdit.EditValueProperty, __binding);
			        }
                }
			    else
			    {
                    __binding = new Binding(nameof(G31_11.StringValue)) 
                        {  Source = __g31.GoodsSTZ, Mode = BindingMode.TwoWay };
				    _this.eSTZ.SetBinding(BaseEdit.EditValueProperty, __binding);
                }

                // The remaining summary editors are bound two-way to either a property of the item
                // itself or the `StringValue` of one of its sub-objects. The `nameof` expressions
                // only supply path names, and the path is resolved on the `Source` given in each
                // binding.
                __binding = new Binding(nameof(G31_11.StringValue))
                    { Source = __g31.GoodsGroupDescription, Mode = BindingMode.TwoWay };
                _this.eGoodsGroupDescription.SetBinding(BaseEdit.EditValueProperty, __binding);

                // Количество товара в доп количественных единицах измерения 2021-07-27
                __binding = new Binding(nameof(G31.Count1)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                // `eQuantity3` and `eQuantity4` take the whole `Count1` and `Count2` objects
                // through their own `DataSource` property instead of a single text value.
                _this.eQuantity3.SetBinding(Broker.CommonControls.eQuantity.DataSourceProperty, __binding);

                // Количество товара в доп количественных единицах измерения 2
                __binding = new Binding(nameof(G31.Count2)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eQuantity4.SetBinding(Broker.CommonControls.eQuantity.DataSourceProperty, __binding);

                // Колличество товара в доп количественных единицах измерения закрепленные за ТНВЭД
                __binding = new Binding(nameof(G31.KolGoods)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eKolGoods.SetBinding(NumericEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.EndDate317)) { Source = __g31, Mode = BindingMode.TwoWay };
                _this.eEndDate.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.StartDate317)) { Source = __g31, Mode = BindingMode.TwoWay };
                _this.eBeginDate.SetBinding(BaseEdit.EditValueProperty, __binding);

                // Упаковка
                __binding = new Binding(nameof(G31_12.StringValue)) { 
                    Source = __g31.GoodsPacking, Mode = BindingMode.TwoWay };
                _this.eGoodsPackaging.SetBinding(BaseEdit.EditValueProperty, __binding);

                // Число и номера Контейнеров
                __binding = new Binding(nameof(G31_13.StringValue)) { 
                    Source = __g31.Containers, Mode = BindingMode.TwoWay };
                _this.eContainers.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31_15.StringValue)) { 
                    Source = __g31.Excise, Mode = BindingMode.TwoWay };
                _this.eExiseMarks.SetBinding(BaseEdit.EditValueProperty, __binding);

                // Поставка товаров
                DateTime testDate;
                // The owning document is reached through `MainObject.MainObject`, and its kind
                // decides where the date comes from. An item owned by anything other than a
                // `KDTGoody`, `KTSGoody2` or `GTDGoody` throws here. In that case the bindings
                // made above remain in place, but nothing below this point is set up.
                if (__g31.MainObject is BrokerDataClasses.KDT.KDTGoody)
                {
                    testDate = (__g31.MainObject.MainObject as BrokerDataClasses.KDT.KDT)!.gA.Date;
                }
                else if (__g31.MainObject is BrokerDataClasses.KTS.KTSGoody2)
                {
                    testDate = (__g31.MainObject.MainObject as BrokerDataClasses.KTS.KTS2)!.DTNumber.Date;
                }
                else if (__g31.MainObject is BrokerDataClasses.GTDGoody)
                {
                    testDate = (__g31.MainObject.MainObject as BrokerDataClasses.GTD)!.gA.Date;
                }
                else
                {
                    throw new Exception("Не определен MainObject");
                }

                // `nameof` on a member access yields only the last name, so the path here is just
                // "StringValue", resolved on `GoodsItemDeliveryTerms2`.
                __binding = new Binding(nameof(G31.GoodsItemDeliveryTerms2.StringValue)) { 
                    Source = __g31.GoodsItemDeliveryTerms2, Mode = BindingMode.TwoWay };
                _this.eGoodsItemDeliveryTerms.SetBinding(BaseEdit.EditValueProperty, __binding);

                // 31_8
                __binding = new Binding(nameof(G31.StoimSyr)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eStoimSyr.SetBinding(NumericEdit.EditValueProperty, __binding);

                // 31_9
                __binding = new Binding(nameof(G31.OilField)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eOilField.SetBinding(BaseEdit.EditValueProperty, __binding);
                __binding = new Binding(nameof(G31.CodeTnved)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.CodeTNVEDtodateContract.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.ElectricalEnergyQuantityGiven)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eElectricalEnergyQuantityGiven.SetBinding(NumericEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.QualifierCodeGiven)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eQualifierCodeGiven.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.QualifierCodeNameGiven)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eQualifierCodeNameGiven.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.ElectricalEnergyQuantityReceived)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eElectricalEnergyQuantityReceived.SetBinding(NumericEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.QualifierCodeReceived)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eQualifierCodeReceived.SetBinding(BaseEdit.EditValueProperty, __binding);

                __binding = new Binding(nameof(G31.QualifierCodeNameReceived)) { 
                    Source = __g31, Mode = BindingMode.TwoWay };
                _this.eQualifierCodeNameReceived.SetBinding(BaseEdit.EditValueProperty, __binding);

                // `PropertyChanged` writes each selection to the item at once instead of waiting
                // for the combo box to lose focus, so code reading `GoodyKindMode` straight after
                // a choice sees the new mode.
                __binding = new Binding(nameof(G31.GoodyKindMode)) { 
                    Source = __g31, 
                    Mode = BindingMode.TwoWay, 
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                _this.cbGoodyKindMode.SetBinding(BaseEdit.EditValueProperty, __binding);

                // The items list is set before the index. The index is the enum's integer value,
                // so the order of `GoodyKindModeValues()` must match the enum numbering; for
                // example, a mode whose value is 1 selects the second item.
                _this.cbGoodyKindMode.ItemsSource = __g31.GoodyKindModeValues();
                _this.cbGoodyKindMode.SelectedIndex = (int)__g31.GoodyKindMode;

                // 31_10
                __binding = new Binding(nameof(G31_10.StringValue)) { Source = __g31.GoodsCondition, Mode = BindingMode.OneWay };
                _this.eGoodsCondition.SetBinding(BaseEdit.EditValueProperty, __binding);

                // The grid shows the item's `CIM` list directly, so the add, delete, clear and
                // import handlers below change the data source itself.
                _this.CIMGrid.ItemsSource = __g31.G31_10.CIM;

                // These bindings give no `Mode`, so each uses the default binding mode of its
                // target property.
                _this.CIM_qunt_textedit.SetBinding(BaseEdit.EditValueProperty,
                new Binding("CIMQuantity") { Source = __g31.G31_10 });

                _this.CheckEdit_priznakCIM.SetBinding(BaseEdit.EditValueProperty,
                    new Binding("PriznakCIM") { Source = __g31.G31_10 });

                _this.CheckEdit_priznakMarkingCodeType.SetBinding(BaseEdit.EditValueProperty,
                    new Binding("MarkingCodeTypeFlag") { Source = __g31.G31_10 });

                // `MarkingCodeTypeFlag` switches between two sets of marking-code controls. The
                // text-field panel, the `CIM` check box and the Excel import button use the
                // converter's default mapping. The marking-code panel and the clipboard import
                // button use an explicit inverted mapping (true collapses, false shows), so the
                // two sets swap as the flag changes.
                _this.spCIM_TextFields.SetBinding(UIElement.VisibilityProperty,
                    new Binding("MarkingCodeTypeFlag"){ Source = __g31.G31_10, Converter = 
                    new Broker.Converters.BooleanToVisibilityConverter()});

                _this.CheckEdit_priznakCIM.SetBinding(UIElement.VisibilityProperty,
                new Binding("MarkingCodeTypeFlag") { Source = __g31.G31_10, Converter = 
                    new Broker.Converters.BooleanToVisibilityConverter() });

                _this.bImportExcel.SetBinding(UIElement.VisibilityProperty,
                new Binding("MarkingCodeTypeFlag") { Source = __g31.G31_10, Converter = 
                    new Broker.Converters.BooleanToVisibilityConverter() });

                _this.spMarkingCode_TextFields.SetBinding(UIElement.VisibilityProperty,
                new Binding("MarkingCodeTypeFlag") { Source = __g31.G31_10, Converter = 
                    new Broker.Converters.BooleanToVisibilityConverter() { True = Visibility.Collapsed,  False = Visibility.Visible} });

                _this.bImportBuffer.SetBinding(UIElement.VisibilityProperty,
                new Binding("MarkingCodeTypeFlag") { Source = __g31.G31_10, Converter = 
                    new Broker.Converters.BooleanToVisibilityConverter() { True = Visibility.Collapsed, False = Visibility.Visible }  });

                // Guarantees at least one row before focusing the last one. Without it, an empty
                // list would make `Count - 1` equal -1 and the indexer would fail; with it, an
                // empty list gets one new row and row 0 is focused.
                if (__g31.G31_10.CIM.Count == 0)
                {//если лист Marking Code пустой - добавляем запись
                    __g31.G31_10.CIM.AddNew();
                }
                _this.CIMview.FocusedRow = __g31.G31_10.CIM[__g31.G31_10.CIM.Count - 1];

                // если код относится к техническим регламентам ккт разворачиваем expander 31_12
                if (__g31.MainObject is GTDGoody)
                {
                    var _31g = (GTDGoody)__g31.MainObject;
                    if (_31g.IsRevisionCondition)
                    {
                        _this.expander3.IsExpanded=true;
                    }
                }

                // Binds the owning document's `Resolution` onto this control through
                // `DeclarationScope.ResolutionProperty`. The next two bindings read it with this
                // control as `Source`, so the number of decimals and the format of `eKolGoods`
                // follow the document's resolution when it changes.
                __binding = new("MainObject.MainObject.Resolution")
                {
                    Source = __g31,
                    Mode = BindingMode.OneWay
                };

                BindingOperations.SetBinding(_this, DeclarationScope.ResolutionProperty, __binding);

                // The converter comes from this control's resources under
                // `KolGoodsDecimalCountConverter`, so that key must exist in the XAML resources.
                __binding = new()
                {
                    Path = new(DeclarationScope.ResolutionProperty),
                    Source = _this,
                    Mode = BindingMode.OneWay,
                    Converter = (IValueConverter)_this.Resources["KolGoodsDecimalCountConverter"]
                };

                BindingOperations.SetBinding(_this.eKolGoods,
                    NumericEdit.MaxDecimalCountProperty,
                    __binding);

                // Same source, with a second resource converter that turns the resolution into the
                // display format of `eKolGoods`.
                __binding = new()
                {
                    Path = new(DeclarationScope.ResolutionProperty),
                    Source = _this,
                    Mode = BindingMode.OneWay,
                    Converter = (IValueConverter)_this.Resources["KolGoodsFormatValueConverter"]
                };

                BindingOperations.SetBinding(_this.eKolGoods,
                    NumericEdit.FormatValueProperty,
                    __binding);

                // The view models are built last, after all bindings, from the item's `G31_13` and
                // `G31_10` parts and the casing in effect at this moment.
                _this.G31_13ViewModel = new(__g31.G31_13, _this.CharacterCasing);
                _this.G31_10ViewModel = new(__g31.G31_10, _this.CharacterCasing);

#pragma warning restore IDE0019 // Слияние операторов "switch" и "is"
                return;
            }

            // Reached only when the new value is not a `G31`; the message includes the full type
            // name of the value that was supplied.
            throw new Exception($"eG31.DataSource не поддерживает тип данных \"{e.NewValue.GetType().FullName}\"");
        }

        /// <summary>
        /// Returns from this control's layer by passing its Z-index to `BackLayer` and then clears
        /// `LastLayerTypeName`. `Tag` must hold the `LayerManager`.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager)!.BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager)!.LastLayerTypeName = "";
        }

        private void Canvas_PreviewGotKeyboardFocus(
            object sender, 
            KeyboardFocusChangedEventArgs e)
        {
        }

        private void eGoodsGroupDescription_GotKeyboardFocus(
            object sender, 
            KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the resolution-1 editor for the goods description. While the layer manager reports
        /// `DoBack`, or while an editor of the same type is already the active layer, nothing is
        /// opened, which prevents stacking duplicates on repeated focus events.
        /// </summary>
        void ResolutionOne_G31_1_Show()
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                // An `Auto` item gets `eAvtoGoodsGroupDescription` placed at x 10; any other item
                // gets `eGoodsGroupDescription` at x 20. In both cases y is this control's canvas
                // top plus 30.
                if (DataSource!.Auto)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eAvtoGoodsGroupDescription))
                    {
                        eAvtoGoodsGroupDescription __eg31_1 = new eAvtoGoodsGroupDescription();

                        // With a number set by `ReplaceNumSubtitles`, every "31" in the
                        // sub-editor's title is replaced by it; for example, with "32", a title
                        // containing "31.1" reads "32.1".
                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_1.Title.Text = __eg31_1.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsGroupDescription");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_1.SetBinding(eAvtoGoodsGroupDescription.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(10, (int)Canvas.GetTop(this) + 30, __eg31_1, eGoodsGroupDescription);

                        // The goody-kind group is shown for `УЧ` and collapsed for `TI`; any other
                        // mode leaves it as the XAML defines it.
                        if (DataSource!.GoodyKindMode == G31GoodyKindMode.УЧ)
                        {
                            __eg31_1.groupBoxGoodyKind.Visibility = Visibility.Visible;
                        }
                        else if (DataSource!.GoodyKindMode == G31GoodyKindMode.TI)
                        {
                            __eg31_1.groupBoxGoodyKind.Visibility = Visibility.Collapsed;
                        }

                        // When the item carries TNVED instructions, a panel with them is added to
                        // the same layer just left of the editor's right edge (width minus 10).
                        if (!string.IsNullOrEmpty(DataSource!.TnvedInstructions))
                        {
                            Broker.CommonControls.eTnvedInstructions __t = new Broker.CommonControls.eTnvedInstructions(DataSource!.TnvedInstructions);
                            (Tag as LayerManager)!.AddToCurrentLayer((int)__eg31_1.Width - 10, (int)Canvas.GetTop(this) + 30, __t);
                        }

                        //это нужно, чтобы после открытия поля для редактирвоания "31.1 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_1), __eg31_1.eGoodsDescription);
                        return;
                    }

                    return;
                }

                // Non-`Auto` path: the same steps with the plain editor, and the instructions
                // panel placed 12 units beyond the editor's width.
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsGroupDescription))
                {
                    eGoodsGroupDescription __eg31_1 = new eGoodsGroupDescription();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_1.Title.Text = __eg31_1.Title.Text.Replace("31", replaceNum);
                    }

                    Binding __binding = new Binding("GoodsGroupDescription");
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_1.SetBinding(Broker.GTD.eGoodsGroupDescription.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 30, __eg31_1, (Control)eGoodsGroupDescription);

                    if (!string.IsNullOrEmpty(DataSource!.TnvedInstructions))
                    {
                        Broker.CommonControls.eTnvedInstructions __t = new Broker.CommonControls.eTnvedInstructions(DataSource!.TnvedInstructions);

                        (Tag as LayerManager)!.AddToCurrentLayer((int)__eg31_1.Width + 12,
                            (int)Canvas.GetTop(this) + 30, __t);
                    }

                    //это нужно, чтобы после открытия поля для редактирвоания "31.1 Описание товара" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_1), __eg31_1.eGoodsDescription);
                    return;
                }

                return;
            }

            return;
        }

        /// <summary>
        /// Resolution-2 counterpart of `ResolutionOne_G31_1_Show`, with the same guards, positions
        /// and title replacement but using the `_r2` editor types. Unlike the resolution-1 version,
        /// the final branch falls through instead of returning explicitly.
        /// </summary>
        void ResolutionTwo_G31_1_Show()
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                // For `Auto` items the R2 automatic editor is used, and the goody-kind group and
                // instruction panel follow the same rules as in resolution 1.
                if (DataSource!.Auto)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G31Components.eAvtoGoodsGroupDescription_r2))
                    {
                        Broker.GTD.R2.G31Components.eAvtoGoodsGroupDescription_r2 __eg31_1 = 
                            new Broker.GTD.R2.G31Components.eAvtoGoodsGroupDescription_r2();

                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_1.Title.Text = __eg31_1.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsGroupDescription");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_1.SetBinding(Broker.GTD.R2.G31Components.eAvtoGoodsGroupDescription_r2.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(10, (int)Canvas.GetTop(this) + 30, __eg31_1, (Control)eGoodsGroupDescription);

                        if (DataSource!.GoodyKindMode == G31GoodyKindMode.УЧ)
                        {
                            __eg31_1.groupBoxGoodyKind.Visibility = Visibility.Visible;
                        }
                        else if (DataSource!.GoodyKindMode == G31GoodyKindMode.TI)
                        {
                            __eg31_1.groupBoxGoodyKind.Visibility = Visibility.Collapsed;
                        }

                        if (!string.IsNullOrEmpty(DataSource!.TnvedInstructions))
                        {
                            Broker.CommonControls.eTnvedInstructions __t = new Broker.CommonControls.eTnvedInstructions(DataSource!.TnvedInstructions);
                            (Tag as LayerManager)!.AddToCurrentLayer((int)__eg31_1.Width - 10, (int)Canvas.GetTop(this) + 30, __t);
                        }

                        //это нужно, чтобы после открытия поля для редактирвоания "31.1 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_1), __eg31_1.eGoodsDescription);
                        return;
                    }

                    return;
                }

                // Non-`Auto` items get the R2 plain description editor at x 20, with the
                // instructions panel offset 12 beyond its width.
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G31Components.eGoodsGroupDescription_r2))
                {
                    Broker.GTD.R2.G31Components.eGoodsGroupDescription_r2 __eg31_1 =
                        new Broker.GTD.R2.G31Components.eGoodsGroupDescription_r2();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_1.Title.Text = __eg31_1.Title.Text.Replace("31", replaceNum);
                    }

                    Binding __binding = new Binding("GoodsGroupDescription");
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_1.SetBinding(Broker.GTD.R2.G31Components.eGoodsGroupDescription_r2.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 30, __eg31_1, (Control)eGoodsGroupDescription);

                    if (!string.IsNullOrEmpty(DataSource!.TnvedInstructions))
                    {
                        Broker.CommonControls.eTnvedInstructions __t = new Broker.CommonControls.eTnvedInstructions(DataSource!.TnvedInstructions);

                        (Tag as LayerManager)!.AddToCurrentLayer((int)__eg31_1.Width + 12,
                            (int)Canvas.GetTop(this) + 30, __t);
                    }

                    //это нужно, чтобы после открытия поля для редактирвоания "31.1 Описание товара" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_1), __eg31_1.eGoodsDescription);
                }
            }
        }

        /// <summary>
        /// Chooses the 31.1 editor by the `Resolution` of the owning GTD: 2 selects the R2 editors,
        /// and any other value selects the resolution-1 ones. When the grandparent of the item is
        /// not a `GTD`, nothing is opened. Public so other code can open the editor directly; the
        /// arguments are not used.
        /// </summary>
        public void canvas31_1_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            var doc = DataSource!.MainObject.MainObject as BrokerDataClasses.GTD;

            if (doc is not null)
            {
                if (doc.Resolution == 2)
                {
                    ResolutionTwo_G31_1_Show();
                }
                else
                {
                    ResolutionOne_G31_1_Show();
                }
            }
        }

        /// <summary>
        /// Each link handler calls the matching focus handler with null arguments, which is
        /// possible because none of them reads the sender or the event data.
        /// </summary>
        void link31_1_Click(object sender, RoutedEventArgs e)
        {
            canvas31_1_GotKeyboardFocus(null, null);
        }

        void link31_2_Click(object sender, RoutedEventArgs e)
        {
            canvas31_2_GotKeyboardFocus(null, null);
        }

        void link31_3_Click(object sender, RoutedEventArgs e)
        {
            canvas31_3_GotKeyboardFocus(null, null);
        }

        void link31_4_Click(object sender, RoutedEventArgs e)
        {
            canvas31_4_GotKeyboardFocus(null, null);
        }

        void link31_5_Click(object sender, RoutedEventArgs e)
        {
            canvas31_5_GotKeyboardFocus(null, null);
        }

        void link31_6_Click(object sender, RoutedEventArgs e)
        {
            canvas31_6_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens the 31.2 editor with no subsection selected.
        /// </summary>
        public void canvas31_2_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            Open31_2();
        }
        /// <summary>
        /// Opens the packing editor 150 below this control's top when it is not already the active
        /// layer. `razdel` 1, 2 or 3 then opens the matching subsection inside it, and 0 or any
        /// other value opens none. The subsection is opened after focus is set, so that step runs
        /// on a fully placed editor.
        /// </summary>
        public void Open31_2(int razdel = 0)
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsPacking))
                {
                    eGoodsPacking __eg31_2 = new eGoodsPacking();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_2.Title.Text = __eg31_2.Title.Text.Replace("31", replaceNum);
                    }

                    Binding __binding = new Binding("GoodsPacking");
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_2.SetBinding(eGoodsPacking.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(10, (int)Canvas.GetTop(this) + 150, __eg31_2, eGoodsPackaging);

                    //это нужно, чтобы после открытия поля для редактирвоания "31.2 Описание товара" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_2), __eg31_2.ePackageTypeCode);
                    switch (razdel)
                    {
                        case 1:
                            __eg31_2.canvas31_2_1_GotKeyboardFocus(null, null);
                            break;
                        case 2:
                            __eg31_2.canvas31_2_2_GotKeyboardFocus(null, null);
                            break;
                        case 3:
                            __eg31_2.canvas31_2_3_GotKeyboardFocus(null, null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the containers editor. The R2 view-model editor is used only for an item of a
        /// resolution-2 GTD once the current time has reached `Solution21SwitchDateTemp`. Because
        /// that date is nullable and comparing with null yields false, an unset date falls through
        /// to the classic editor.
        /// </summary>
        public void canvas31_3_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                var goody = DataSource!.MainObject as GTDGoody;
                if (goody is not null)
                {
                    var doc = goody.MainObject as BrokerDataClasses.GTD;
                    if (doc is not null && doc.Resolution == 2)
			        {
                        DateTime now = DateTime.Now;
                        DateTime? DtSwitchDateTime = AppData.Properties.DTProperty.Solution21SwitchDateTemp;
                        if (now >= DtSwitchDateTime)
                        {
                            // If the R2 editor is already active, the method returns without
                            // falling back to the classic editor.
                            if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G31Components.Views.eContainers_R2))
                            {
                                var g31_13ViewModel = new Broker.GTD.R2.G31Components.ViewModels.eContainersR2ViewModel(DataSource.Containers);
                                var __eg31_3r2 = new Broker.GTD.R2.G31Components.Views.eContainers_R2(g31_13ViewModel);

                                if (!string.IsNullOrEmpty(replaceNum))
                                {
                                    __eg31_3r2.Title.Text = __eg31_3r2.Title.Text.Replace("31", replaceNum);
                                }

                                (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 195, __eg31_3r2, (Control)eContainers);

                                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_3r2), __eg31_3r2.eContainerQuantity);
                            }
                            return;
                        }
			        }
                }

                // Classic path: `eContainers` bound two-way to the item's `Containers` and placed
                // 195 below this control's top.
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eContainers))
                {
                    eContainers __eg31_3 = new eContainers();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_3.Title.Text = __eg31_3.Title.Text.Replace("31", replaceNum);
                    }

                    Binding __binding = new Binding("Containers");
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_3.SetBinding(Broker.GTD.eContainers.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 195, __eg31_3, (Control)eContainers);

                    //это нужно, чтобы после открытия поля для редактирвоания "31.2 Описание контейнера" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_3), __eg31_3.eContainerQuantity);
                }
            }
        }

        /// <summary>
        /// Chooses the excise editor by the owning GTD's `Resolution`: 2 selects the R2 editor, and
        /// anything else selects the classic one. When the grandparent is not a `GTD`, nothing is
        /// opened.
        /// </summary>
        public void canvas31_4_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            var doc = DataSource!.MainObject.MainObject as BrokerDataClasses.GTD;

            if (doc is not null)
            {
                if (doc.Resolution == 2)
                {
                    ResolutionTwo_G31_4_Show();
                    return;
                }

                ResolutionOne_G31_4_Show();
                return;
            }
        }

        /// <summary>
        /// Classic excise editor bound two-way to `Excise`, placed 241 below this control's top,
        /// and skipped while `DoBack` is set or while it is already the active layer.
        /// </summary>
        void ResolutionOne_G31_4_Show()
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eExcise))
                {
                    eExcise __eg31_4 = new eExcise();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_4.Title.Text = __eg31_4.Title.Text.Replace("31", replaceNum);
                    }

                    Binding __binding = new Binding("Excise");
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_4.SetBinding(eExcise.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 241, __eg31_4, eExiseMarks);

                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_4), __eg31_4.eExciseSerieses);
                }
            }
        }

        /// <summary>
        /// R2 excise editor built around a view model of the item's `Excise`, at the same position
        /// and with the same guards as the classic one.
        /// </summary>
        void ResolutionTwo_G31_4_Show()
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G31Components.Views.eExcise_r2))
                {
                    var g31_15ViewModel = new Broker.GTD.R2.G31Components.ViewModels.eExciseR2ViewModel(DataSource.Excise);
                    var __eg31_15 = new Broker.GTD.R2.G31Components.Views.eExcise_r2(g31_15ViewModel);

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_15.Title.Text = __eg31_15.Title.Text.Replace("31", replaceNum);
                    }

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 241, __eg31_15, eExiseMarks);

                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_15), __eg31_15.eExciseSerieses);
                }
            }
        }

        /// <summary>
        /// Opens the delivery-terms editor 287 below this control's top, bound two-way to
        /// `GoodsItemDeliveryTerms2`. `IsOpenedFromKDTKTS` is applied before the binding, so the
        /// editor already has `DisableResolutionLogic` when its data arrives.
        /// </summary>
        public void canvas31_5_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsItemDeliveryTerms))
                {
                    eGoodsItemDeliveryTerms2 __eg31_5 = new eGoodsItemDeliveryTerms2();

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_5.Title.Text = __eg31_5.Title.Text.Replace("31", replaceNum);
                    }
                    
                    if(IsOpenedFromKDTKTS)
                    {
                        __eg31_5.DisableResolutionLogic = true;
                    }

                    Binding __binding = new Binding(nameof(G31.GoodsItemDeliveryTerms2));
                    __binding.Source = DataSource;
                    __binding.Mode = BindingMode.TwoWay;
                    __eg31_5.SetBinding(eGoodsItemDeliveryTerms2.DataSourceProperty, __binding);

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 287, __eg31_5, eGoodsItemDeliveryTerms);

                    //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_5), __eg31_5.eDeliveryTermsStringCode);
                }
            }
        }

        /// <summary>
        /// Открыть редактирование Сведения о нефтегазовых товарах
        /// </summary>
        /// <param name="razdel">номер раздела для раскрытия(1-"Отходы свед.о нефтегазовых товарах" 2-"Остатки свед.о нефтегазовых товарах")</param>
        public void Open31_6(int razdel = 0)
        {
            // During the transition period, `eGoodsConditions2` is opened, and `razdel` 1 or 2
            // opens its waste or residue subsection. Outside it, the older `eGoodsConditions` is
            // opened and `razdel` is ignored. Both are placed 335 below this control's top.
            if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                if (!(Tag as LayerManager)!.DoBack)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsConditions))
                    {
                        eGoodsConditions __eg31_6 = new eGoodsConditions();

                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_6.Title.Text = __eg31_6.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsCondition");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_6.SetBinding(eGoodsConditions.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 335, __eg31_6, eGoodsCondition);

                        //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_6), __eg31_6.eProcessingPeriod);
                    }
                }
            }
            else
            {
                if (!(Tag as LayerManager)!.DoBack)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsConditions2))
                    {
                        eGoodsConditions2 __eg31_6 = new eGoodsConditions2();

                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_6.Title.Text = __eg31_6.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsCondition");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_6.SetBinding(eGoodsConditions2.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 335, __eg31_6, eGoodsCondition);

                        //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_6), __eg31_6.eRateOutputGoods);

                        // The subsection links are triggered only after the editor is placed and
                        // focused; any other `razdel` value opens the editor without a subsection.
                        switch (razdel)
                        {
                            case 1:
                                __eg31_6.linkOthodi_Click(null, null);
                                break;
                            case 2:
                                __eg31_6.linkOstatki_Click(null, null);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same editor choice as `Open31_6`, without the subsection step; this is the path taken
        /// for items that are not resolution 2.
        /// </summary>
        public void ResolutionOne_G31_6_Show()
        {
            if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                if (!(Tag as LayerManager)!.DoBack)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsConditions))
                    {
                        eGoodsConditions __eg31_6 = new eGoodsConditions();

                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_6.Title.Text = __eg31_6.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsCondition");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_6.SetBinding(eGoodsConditions.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 335, __eg31_6, eGoodsCondition);

                        //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_6), __eg31_6.eProcessingPeriod);
                    }
                }
            }
            else
            {
                if (!(Tag as LayerManager)!.DoBack)
                {
                    if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(eGoodsConditions2))
                    {
                        eGoodsConditions2 __eg31_6 = new eGoodsConditions2();

                        if (!string.IsNullOrEmpty(replaceNum))
                        {
                            __eg31_6.Title.Text = __eg31_6.Title.Text.Replace("31", replaceNum);
                        }

                        Binding __binding = new Binding("GoodsCondition");
                        __binding.Source = DataSource;
                        __binding.Mode = BindingMode.TwoWay;
                        __eg31_6.SetBinding(eGoodsConditions2.DataSourceProperty, __binding);

                        (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 335, __eg31_6, eGoodsCondition);

                        //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                        //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_6), __eg31_6.eRateOutputGoods);
                    }
                }
            }
        }
        /// <summary>
        /// R2 editor for 31.6, built around a view model of the item's `GoodsCondition` and placed
        /// 335 below this control's top. It is not bound through `DataSource`, so it works on the
        /// object instance present when it opens.
        /// </summary>
        public void ResolutionTwo_G31_6_Show()
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if ((Tag as LayerManager)!.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G31Components.eGoodsConditions_r2))
                {
                    var g31_6_r2_viewModel = new Broker.GTD.R2.G31Components.ViewModels.eGoodsConditionsR2ViewModel(DataSource.GoodsCondition);
                    var __eg31_6 = new Broker.GTD.R2.G31Components.eGoodsConditions_r2(g31_6_r2_viewModel);

                    if (!string.IsNullOrEmpty(replaceNum))
                    {
                        __eg31_6.Title.Text = __eg31_6.Title.Text.Replace("31", replaceNum);
                    }

                    (Tag as LayerManager)!.AddLayer(20, (int)Canvas.GetTop(this) + 335, __eg31_6, eGoodsCondition);

                    //это нужно, чтобы после открытия поля для редактирвоания "31.5 Описание товара" находился фокус ввода
                    //поскольку ранее у нас было автоматическое открытие поля для редактирвоания, то у нас не срабатывала команда устанввки фокуса
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(__eg31_6), __eg31_6.eRateOutputGoods);
                }
            }
        }
        /// <summary>
        /// Routes the 31.6 request by the owning GTD's `Resolution`: 2 selects the R2 editor, and
        /// anything else selects `ResolutionOne_G31_6_Show`. Nothing opens when the grandparent is
        /// not a `GTD`.
        /// </summary>
        public void canvas31_6_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            var doc = DataSource!.MainObject.MainObject as BrokerDataClasses.GTD;

            if (doc is not null)
            {
		        if (doc.Resolution == 2)
		        {
                    ResolutionTwo_G31_6_Show();
                    return;
		        }

                ResolutionOne_G31_6_Show();
                return;
            }
        }

        //это нужно, чтобы глобальные контроли на родительской панели (panelControl1) перехватывали управление с клавиатуры
        //поскольку фокус нходится в дочернем Layer, то родительская панель (panelControl1) не получает управление, поэтому глобальные контроли не перехватывали управление
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter calls `Utils.RefreshBinding` on the sender before moving focus to the next
            // element, so the typed value is pushed before focus leaves the editor.
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            // F2 opens the detailed editor that belongs to the summary editor raising the event.
            if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// A double-click on a summary editor opens its detailed editor, the same as F2.
        /// </summary>
        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }
        /// <summary>
        /// Maps each summary editor to the handler of its section: 31.6, 31.1, 31.2, 31.3, 31.4 and
        /// 31.5. Any other sender, including the STZ box, is ignored.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == eGoodsCondition)
            {
                this.canvas31_6_GotKeyboardFocus(null, null);
            }
            else if (sender == eGoodsGroupDescription)
            {
                this.canvas31_1_GotKeyboardFocus(null, null);
            }
            else if (sender == eGoodsPackaging)
            {
                this.canvas31_2_GotKeyboardFocus(null, null);
            }
            else if (sender == eContainers)
            {
                this.canvas31_3_GotKeyboardFocus(null, null);
            }
            else if (sender == eExiseMarks)
            {
                this.canvas31_4_GotKeyboardFocus(null, null);
            }
            else if (sender == eGoodsItemDeliveryTerms)
            {
                this.canvas31_5_GotKeyboardFocus(null, null);
            }
        }

        private void eQuantity3_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {

        }

        private void expander3_Expanded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Seeds a date-bound `Unit` with the current received qualifier code and runs the
        /// dictionary 2 search on it. Only when `Exec` returns true are the chosen code and its
        /// `ShortName2` copied back; otherwise both fields stay as they were.
        /// </summary>
        private void linkQualifierCodeReceived_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource!);
            Unit unit = new Unit(null, date) { Code = DataSource.QualifierCodeReceived };

            var _search = AppData.Dictionarys.GetDictionary(2, date);
            if (_search.Exec(unit))
            {
                DataSource.QualifierCodeReceived = unit.Code;
                DataSource.QualifierCodeNameReceived = unit.ShortName2;
            }
        }

        /// <summary>
        /// Same flow as `linkQualifierCodeReceived_Click`, applied to the "given" qualifier code
        /// and name.
        /// </summary>
        private void linkQualifierCodeGiven_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource!);
            Unit unit = new Unit(null, date) { Code = DataSource.QualifierCodeGiven };

            var _search = AppData.Dictionarys.GetDictionary(2, date);
            if (_search.Exec(unit))
            {
                DataSource.QualifierCodeGiven = unit.Code;
                DataSource.QualifierCodeNameGiven = unit.ShortName2;
            }
        }

        private void linkSTZ_Click(object sender, RoutedEventArgs e)
        {
            this.canvasSTZ_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens the STZ editor unless `DoBack` is set or an `Eg31_11_STZ` is already active. The
        /// R2 editor is used only for a goods item of a resolution-2 GTD; every other case,
        /// including items not owned by a `GTDGoody`, gets the resolution-1 editor.
        /// </summary>
        private void canvasSTZ_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs? e)
        {
            if (!(Tag as LayerManager)!.DoBack)
            {
                if (!(Tag as LayerManager)!.ActiveLayer.GetType().Equals(typeof(Eg31_11_STZ)))
                {
                    if (this.DataSource is not null && this.DataSource.MainObject is GTDGoody)
			        {
				        var doc = (this.DataSource.MainObject as GTDGoody)!.MainObject as BrokerDataClasses.GTD;
                        if (doc is not null && doc.Resolution == 2)
				        {
                            this.eG31_STZ_OpenResolutionTwo();
                        }
				        else
				        {
				            this.eG31_STZ_OpenResolutionOne();
				        }
                    }
			        else
			        {
                        this.eG31_STZ_OpenResolutionOne();
			        }
                }
            }
        }

        /// <summary>
        /// Resolution-1 STZ editor at x 80, 400 below this control's top. The binding is one-way on
        /// the `GoodsSTZ` object itself, so the editor works on that instance rather than replacing
        /// it.
        /// </summary>
        private void eG31_STZ_OpenResolutionOne()
        {
            var __eg31_11 = new Eg31_11_STZ();

            if (!string.IsNullOrEmpty(this.replaceNum))
            {
                __eg31_11.Title.Text = __eg31_11.Title.Text.Replace("31", this.replaceNum);
            }

            var __binding = new Binding(nameof(G31.GoodsSTZ))
                { Source = this.DataSource, Mode = BindingMode.OneWay };

            __eg31_11.SetBinding(Eg31_11_STZ.DataSourceProperty, __binding);

            (Tag as LayerManager)!.AddLayer(80, (int)Canvas.GetTop(this) + 400, __eg31_11, this.eSTZ);
        }

        /// <summary>
        /// Builds the R2 STZ view model from `g40.List` of the owning goods item and the block
        /// number ("31" unless `ReplaceNumSubtitles` set another). When `DataSource` is not owned
        /// by a `GTDGoody`, nothing opens.
        /// </summary>
        private void eG31_STZ_OpenResolutionTwo()
        {
	        if(this.DataSource is not null && this.DataSource.MainObject is GTDGoody goody)
	        {
                var g31_11_viewModel = 
                    new Broker.GTD.R2.G31Components.ViewModels.Eg31_11_STZ_R2ViewModel(
                        goody.g40.List, string.IsNullOrEmpty(this.replaceNum) ? "31" : this.replaceNum);

                var __eg31_11r2 = 
                    new Broker.GTD.R2.G31Components.Views.Eg31_11_STZ_R2(g31_11_viewModel);

                (Tag as LayerManager)!.AddLayer(80, (int)Canvas.GetTop(this) + 400, __eg31_11r2, this.eSTZ);
            }
        }

        /// <summary>
        /// Opens the instruction for this item under the key "g31"; `DataSource` must be set.
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource!, "g31");

        }

        /// <summary>
        /// Rejects an input event whose last character is not a digit; setting `Handled` keeps the
        /// text out of the TNVED-code box.
        /// </summary>
        private void CodeTNVEDtodateContract_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {            
            // Check if the last character added is a digit
            if (!char.IsDigit(e.Text, e.Text.Length - 1)) 
            {
                // If not, cancel the event (disallow the character)
                e.Handled = true;
            }
        }

        /// <summary>
        /// Allows only single digits, dots and hyphens, checked against
        /// `_matchpaternfordateeditor`.
        /// </summary>
        private void eDate_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_matchpaternfordateeditor.Contains(e.Text))
                e.Handled = true;
        }

        #region MarkingCode
        /// <summary>
        /// Appends an empty range to `G31_10.CIM`, makes it the focused grid row and then focuses
        /// the first input for it. When the text-field panel is visible (`MarkingCodeTypeFlag`
        /// true), focus goes to `CIM_NUM_1`; otherwise it goes to `eCIM`.
        /// </summary>
        private void CIM_add_Onclick(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.G31_10.CIMRange newRange = new(null);
            DataSource.G31_10.CIM.Add(newRange);
            CIMGrid.View.FocusedRow = newRange;

            if (spCIM_TextFields.Visibility == Visibility.Visible)
            {
                //ставим фокус на первый код с текстбоксами
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.CIM_NUM_1);
            }
            else
            {
                //ставим фокус на новый код
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eCIM);
            }
        }

       
        /// <summary>
        /// Removes only the first selected row, even when several are selected. With nothing
        /// selected it warns and returns, and any exception during removal is shown as a generic
        /// error instead of propagating.
        /// </summary>
        private void CIM_grid_delete(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CIMview.SelectedRows != null && CIMview.SelectedRows.Count == 0)
                {
                    MessageBox.Show("Выберите в таблице элемент для удаления.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataSource.G31_10.CIM.Remove((BrokerDataClasses.G31_10.CIMRange)CIMview.SelectedRows[0]);

            }
            catch (Exception)
            {

                MessageBox.Show("Не удается удалить.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        
        /// <summary>
        /// Clearing is delegated to `G31_10.Clear`, which decides what is reset; the grid shows the
        /// list directly and reflects the result.
        /// </summary>
        private void CIM_grid_Clear(object sender, RoutedEventArgs e)
        {
            DataSource.G31_10.Clear();
        }

        
        private void bg30_10_ImportExcel_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Fills the unbound "NumRow" column with the visible row handle plus 1, so numbering
        /// follows the grid's current sort and filter. For example, the row shown first reads 1
        /// whatever its position in the list.
        /// </summary>
        void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                    e.Value = CIMGrid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        #endregion

        /// <summary>
        /// Removes empty rows from `G31_10` when the control unloads, and
        /// `bg31_10_ImportBuffer_Click` reuses it. Exceptions are swallowed, so a failure here
        /// never blocks unloading or the import.
        /// </summary>
        private void EG31_OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSource.G31_10.ClearEmpty(); //очищаем пустые строки указываем код или кол-во товара
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Sets the heading text directly; unlike `ReplaceNumSubtitles`, it does not change
        /// `replaceNum`.
        /// </summary>
        public void SetTitle(string text)
        {
            Title.Text = text;
        }

        /// <summary>
        /// Null until `ReplaceNumSubtitles` runs. Every sub-editor opener checks it and replaces
        /// "31" in the new editor's title, and the STZ R2 view model falls back to "31" when it is
        /// empty.
        /// </summary>
        private string? replaceNum = null;
        /// <summary>
        /// Stores the block number and replaces every "31" in the link texts, expander headers and
        /// labels of this control. For example, with "44", a link reading "31.2" becomes "44.2". A
        /// second call finds no "31" left unless the first number contained it, so the labels keep
        /// the first number while `replaceNum` takes the new one. The first inline of each link
        /// must be a `Run`, and the expander headers must be strings.
        /// </summary>
        public void ReplaceNumSubtitles(string num)
        {
            replaceNum = num;

            Run run = (Run)link31_1.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            run = (Run)link31_2.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            run = (Run)link31_3.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            run = (Run)link31_4.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            run = (Run)link31_5.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            run = (Run)link31_6.Inlines.First();
            run.Text = run.Text.Replace("31", num);

            var header = (string)expander1.Header;
            expander1.Header = header.Replace("31", num);

            txt31_7.Text = txt31_7.Text.Replace("31", num);
            txt31_8.Text = txt31_8.Text.Replace("31", num);

            textBlock2.Text = textBlock2.Text.Replace("31", num);

            header = (string)expander_CIM.Header;
            expander_CIM.Header = header.Replace("31", num);

            header = (string)expander5.Header;
            expander5.Header = header.Replace("31", num);

            run = (Run)linkSTZ.Inlines.First();
            run.Text = run.Text.Replace("31", num);
        }
        /// <summary>
        /// Imports marking codes from the clipboard into `G31_10.CIM`. Parsing and checking happen
        /// first, and a null result (empty clipboard or rejected data) ends the import without
        /// changing the list. Format errors and other exceptions are shown in the error window, and
        /// `finally` ends the grid's batch update and refreshes it.
        /// </summary>
        private void bg31_10_ImportBuffer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var values = GetFormattedStringListFromClipboard();
                if (values == null)
                    return;

                // Batching the grid update avoids a redraw for every appended row; the matching
                // `EndDataUpdate` and `RefreshData` run in `finally`.
                CIMGrid.BeginDataUpdate();
                // When the list holds just one row with an empty `First` (such as the placeholder
                // added in `DataSourceChanged`), empty rows are cleared first, so the imported
                // codes do not follow a blank row.
                if (DataSource.G31_10.CIM?.Count == 1
                    && DataSource.G31_10.CIM[0]?.First?.Length == 0) //после импорта она всегда остается
                    EG31_OnUnloaded(null, null);
                // Each code becomes a new range with only `First` set, appended after any existing
                // rows; duplicates are not filtered.
                foreach (var value in values)
                {
                    DataSource.G31_10.CIM.Add(new G31_10.CIMRange(null) { First = value });
                }
            }
            catch (FormatException ex)
            {
                CommonLib.SendErrorWindow.ShowError("Ошибка в формате текста для вставки из буфера", ex);
            }
            catch (Exception ex)
            {
                CommonLib.SendErrorWindow.ShowError("Ошибка вставки из буфера", ex);
            }
            finally
            {
                CIMGrid.EndDataUpdate();
                CIMGrid.RefreshData();
            }
        }
        /// <summary>
        /// Reads clipboard text, normalises CRLF to LF and trims. Empty text shows a warning and
        /// returns null; otherwise the text is split into trimmed, non-empty codes and checked with
        /// a maximum length of 50.
        /// </summary>
        private List<string> GetFormattedStringListFromClipboard()
        {
            string data = Clipboard.GetText();
            data = data.Replace("\r\n", "\n").Trim();
            List<string> result = null;
            if (string.IsNullOrEmpty(data))
            {
                MessageBox.Show(
                    "Буфер обмена не содержит допустимых текстовых данных. Убедитесь, что вы скопировали данные и данные " +
                    "представлены в текстовом виде", 
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return null;
            }

            // массив может быть выставлен и через разделитель ", "
            // в этом случае - можно выполнить импорт
            if (data.Contains(", "))
                data = data.Replace(", ", Environment.NewLine);

            // ", " is turned into a line break first, so a comma-separated list splits like a
            // column. For example, "A1, B2\r\n\r\nC3 " becomes ["A1", "B2", "C3"]; a comma without
            // a following space stays inside a code.
            result = data.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(x => x.Length > 0)
                .ToList();
            if (result == null)
            {
                MessageBox.Show("Ошибка в разбиении данных", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }

            if (!VerifyInputData(result, 50)) return null;    

            return result;
        }

        /// <summary>
        /// Runs all three checks (whitespace, control characters, length) even after one fails, so
        /// up to three warnings can appear, each naming the 1-based position of the first offending
        /// code. Returns false if any check failed. For example, with a tab inside a code, both the
        /// whitespace and the control-character warnings appear, since a tab counts as both.
        /// </summary>
        private bool VerifyInputData(List<string> values, int maxCodeLength)
        {
            bool result = true;
            var index = values.FindIndex(x => x.Any(y => Char.IsWhiteSpace(y)));
            if (index != -1)
            {
                MessageBox.Show("Список содержит код в неверном формате (порядковый номер кода в списке: " + (index + 1) + ")\n" +
                    "Причина: пробельный символ в коде на позиции " + (values[index].IndexOf(' ') + 1) + ".\n\n" +
                    "Проверьте правильность данных в буфере обмена. Импорт данных отменен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                result = false;
            }
            index = values.FindIndex(x => x.Any(y => Char.IsControl(y)));
            if (index != -1)
            {
                MessageBox.Show("Список содержит код в неверном формате (порядковый номер кода в списке: " + (index + 1) + ")\n" +
                    "Причина: некорректный символ в коде на позиции " + (values[index].ToList().FindIndex(x => Char.IsControl(x)) + 1) + ".\n\n" +
                    "Проверьте правильность данных в буфере обмена. Импорт данных отменен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                result = false;
            }
            index = values.FindIndex(x => x.Length > maxCodeLength);
            if (index != -1)
            {
                MessageBox.Show("Список содержит код в неверном формате (порядковый номер кода в списке: " + (index + 1) + ")\n" +
                    "Причина: максимальная длина кода не должна превышать " + maxCodeLength + " символов.\n\n" +
                    "Проверьте правильность данных в буфере обмена. Импорт данных отменен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Applies the same rules to a single typed code as the clipboard import does: no
        /// whitespace or control characters and at most 50 characters. A null value passes, because
        /// both null-conditional tests then compare against null and yield false, which leads to
        /// the valid branch.
        /// </summary>
        private void teMarkingCode_Validate(object sender, ValidationEventArgs e)
        {
            if (e.Value?.ToString().Any(x => Char.IsWhiteSpace(x) || Char.IsControl(x)) == true)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "Недопустимые символы в коде (пробельные или контрольные симолы)";
            }

            else if (e.Value?.ToString().Length > 50)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = string.Format("Превышено максимальное значение кода: {0} (максимальное: 50)", e.Value?.ToString().Length);
            }
            else
            {
                e.IsValid = true;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
                e.ErrorContent = null;
            }
        }

        private void expander_CIM_Expanded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the date-bound dictionary 2 search on the item's pipeline goods unit; the result of
        /// `Exec` is not used here, so any change must come from the search itself.
        /// </summary>
        private void linkPipelineGoodUnit_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource!);
            var search = AppData.Dictionarys.GetDictionary(2, date);
            search.Exec(DataSource.PipelineGoodUnit_r2);
        }
    }
}
