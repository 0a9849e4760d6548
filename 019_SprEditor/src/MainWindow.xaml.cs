/*
 * Lists a fixed set of dictionaries and hosts the editor of the one the user double-clicks beside
 * the list. A double-click looks the dictionary up in AppData.Dictionarys, which App fills at
 * startup. It asks that dictionary for its editor window and moves the window's root content into
 * column 1 of the main Grid. fCurrGrid is the only state the handlers share. The double-click
 * handler sets it and replaces the previous editor, and the editor's NeedClosing event takes the
 * hosted content out again. The splitter handlers only switch the mouse cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using System.Windows.Markup;
using System.Windows.Resources;
using BaseDict;
using BrokerDataClasses.Spr;

namespace SprEditor
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One list entry. ToString returns Name, which is the text a list box shows for an item
        /// when it has no item template.
        /// </summary>
        class DicInfo
        {
            /// <summary>
            /// Cast to int for the GetDictionary lookup. It is also compared directly to pick the
            /// special cases in the double-click handler.
            /// </summary>
            public DictionarysID ID { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Some entries never set it, so it can be null, as for ChDocWhoGive.
            /// </summary>
            public string ToolTip { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Builds the list once. Its order is the order in the list box, and no sorting is applied
        /// afterwards.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Most names and tooltips follow the appendix numbering of the classifier set. The
            // same appendix number can appear on more than one entry, as with sprTimeImport and
            // sprKVTP.
            List<DicInfo> dics = new List<DicInfo>()
            {
                new DicInfo() { ID = DictionarysID.sprViewDocumentVyvType_Blank,                       Name = "Классификатор видов там. процедур", ToolTip = "Согласно Р.КТС № 378 (прил.1)" }
                , new DicInfo() { ID = DictionarysID.sprMovingSpecifics_Blank,                           Name = "Классификатор особенностей перемещения товаров", ToolTip = "Согласно Р.КТС № 378 (прил.2)" }
                , new DicInfo() { ID = DictionarysID.sprKindTransport,                          Name = "Классификатор видов транспорта", ToolTip = "Согласно Р.КТС № 378 (прил.3)" }
                , new DicInfo() { ID = DictionarysID.sprCustomeEvaluk, Name = "Классификатор методов определения таможенной стоимости", ToolTip = "Согласно Р.КТС № 378 (прил.4)" }
                , new DicInfo() { ID = DictionarysID.sprCCVresult,                          Name = "Классификатор результатов таможенного контроля таможенной стоимости", ToolTip = "Согласно Р.КТС № 378 (прил.5)" }
                , new DicInfo() { ID = DictionarysID.sprSigns_Blank,                    Name = "Классификатор особенностей декларирования товаров", ToolTip = "Согласно Р.КТС № 378 (прил.6)" }
                , new DicInfo() { ID = DictionarysID.sprKindPrefVed,                     Name = "Классификатор льгот (преференций) по там.платежам", ToolTip = "Согласно Р.КТС № 378 (прил.7)" }
                , new DicInfo() { ID = DictionarysID.sprTypeDoc,                          Name = "Классификатор видов документов", ToolTip = "Согласно Р.КТС № 378 (прил.8)" }
                , new DicInfo() { ID = DictionarysID.sprTimeImport,                                Name = "Код срока временного ввоза", ToolTip = "Согласно Р.КТС № 378 (прил.9)" }
                , new DicInfo() { ID = DictionarysID.sprKVTP,     Name = "Классификатор видов таможенных платежей", ToolTip = "Согласно Р.КТС № 378 (прил.9)" }
                , new DicInfo() { ID = DictionarysID.sprPaymentFeatures,                         Name = "Классификатор особенностей (специфики) уплаты там.платежей", ToolTip = "Согласно Р.КТС № 378 (прил.10)" }
                , new DicInfo() { ID = DictionarysID.sprMetodPayment,                            Name = "Классификатор способов уплаты", ToolTip = "Согласно Р.КТС № 378 (прил.11)" }
                , new DicInfo() { ID = DictionarysID.sprTravelerPackTypes,                               Name = "Классификатор видов груза, упаковки", ToolTip = "Согласно Р.КТС № 378 (прил.12)" }
                , new DicInfo() { ID = DictionarysID.sprKW,                                  Name = "Классификатор условий поставки", ToolTip = "Согласно Р.КТС № 378 (прил.13)" }
                , new DicInfo() { ID = DictionarysID.sprAbsizedTypes,                       Name = "Классификатор ед.изменения и доп.характеристик и параметров", ToolTip = "Согласно Р.КТС № 378 (прил.15,21)" }
                , new DicInfo() { ID = DictionarysID.sprSpesUproshenia,           Name = "Классификатор видов специальных упрощений", ToolTip = "Согласно Р.КТС № 378 (прил.16)" }
                , new DicInfo() { ID = DictionarysID.sprSecuretyMeasures,                              Name = "Классификатор мер обеспечения", ToolTip = "Согласно Р.КТС № 378 (прил.18)" }
                , new DicInfo() { ID = DictionarysID.sprMoveSpeices_Blank,                          Name = "Классификатор видов перемещения товаров для ТТ ", ToolTip = "Согласно Р.КТС № 378 (прил.20)" }
                , new DicInfo() { ID = DictionarysID.sprLand,                                Name = "Классификатор стран мира", ToolTip = "Согласно Р.КТС № 378 (прил.22)" }
                , new DicInfo() { ID = DictionarysID.sprValuta,                                  Name = "Классификатор валют", ToolTip = "Согласно Р.КТС № 378 (прил.23)" }
                , new DicInfo() { ID = DictionarysID.sprWhereMerch,                       Name = "Классификатор мест нахождения товаров", ToolTip = "Согласно Р.КТС № 378 (прил.24)" }
                , new DicInfo() { ID = DictionarysID.sprTypeTransportIntrerntational,Name = "Классификатор типов транспортных средств международной перевозки", ToolTip = "Согласно Р.КТС № 378 (прил.25)" }
                , new DicInfo() { ID = DictionarysID.sprTypeTransport,  Name = "Классификатор марок дорожных транспортных средств", ToolTip = "Согласно Р.КТС № 378 (прил.26)" }
                , new DicInfo() { ID = DictionarysID.sprGoods_Categories,                       Name = "КЛАССИФИКАТОР категорий товаров", ToolTip = "Согласно Р.КТС № 378 (прил.27)" }
                , new DicInfo() { ID = DictionarysID.sprExceptions,                       Name = "КЛАССИФИКАТОР случаев непредоставления обеспечения", ToolTip = "Согласно Р.КТС № 378 (прил.28) КЛАССИФИКАТОР случаев непредоставления обеспечения исполнения обязанности\r\nпо уплате таможенных пошлин, налогов, специальных, антидемпинговых, компенсационных пошлин" }
                , new DicInfo() { ID = DictionarysID.sprSignsIntellectual,                Name = "КЛАССИФИКАТОР сведений об объектах интеллектуальной собственности", ToolTip = "Согласно Р.КТС № 378 (прил.29)" }
                , new DicInfo() { ID = DictionarysID.sprCategoryAll, Name = "Категория", ToolTip = "Согласно Приказа КТК МФ РК 438" }
                , new DicInfo() { ID = DictionarysID.sprKato,                                       Name = "КАТО", ToolTip = "Согласно Приказа КТК МФ РК 438" }
                , new DicInfo() { ID = DictionarysID.ChDocWhoGive,                            Name = "Кем выдан документ уд. личность" }
                , new DicInfo() { ID = DictionarysID.sprSignsProhibitions,                       Name = "Классификатор признаков запретов", ToolTip = "Согласно Приказа КТК МФ РК 438" }
                , new DicInfo() { ID = DictionarysID.sprDocsOn,                        Name = "Коды документов для переноса в ДТС гр. 4 из ГТД гр. 44", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprDocsOff,                       Name = "Коды документов для переноса в ДТС гр. 5 из ГТД гр. 44", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprTNGetPreferences,                     Name = "Коды ТН ВЭД товаров, пользующихся системой преференций для развив.и наименее развитых стран", ToolTip = "Согласно Р.КТС 130 (Пр.4)" }
                , new DicInfo() { ID = DictionarysID.sprBanks,                       Name = "Справочник банков", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprDeclarant,                 Name = "Справочник декларантов для графы 54", ToolTip = "Справоник декларантов для графы 54" }
                , new DicInfo() { ID = DictionarysID.sprForeignPerson,                       Name = "Справочник иностранных лиц", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprFormPackList,                       Name = "Справочник кодов наличия/отсутствия упаковки", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprTypesCodeForVATWithReduce,               Name = "Справочник кодов ТНВЭД с пониженным НДС", ToolTip = "Справочник кодов ТНВЭД с пониженным НДС" }
                , new DicInfo() { ID = DictionarysID.sprWarehauses,                        Name = "Справочник СВХ", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprExsiseForProducerdCountryUsersPrice,   Name = "Справочник стран-пользователей ставкой акциза для товаропроизводителей", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprPostsOfficers,                       Name = "Справочник таможенных постов", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprParticipantsVED,                  Name = "Справочник участников ВЭД", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprLang,                   Name = "Справочник языков", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprMovingSpecificsTransit_Blank, Name = "Особенности перемещения транзита", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprTransGroup31_Blank,Name = "Средства идентификации", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprProvObesByTransit_Blank, Name = "Способы обеспечения исполнения обязанности по уплате таможенных пошлин, налогов", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprContainerLengths_Blank, Name = "Классификатор длин контейнеров", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprContainerHIWw_Blank, Name = "Классификатор высот и ширин контейнеров", ToolTip = "" }
                , new DicInfo() { ID = DictionarysID.sprContainerTypes_Blank, Name = "Классификатор типов контейнеров", ToolTip = "" }
             };
            // Must come after InitializeComponent, because listBox1 is created there.
            listBox1.ItemsSource = dics;
        }

        /// <summary>
        /// Opens the selected dictionary and hosts its editor in place of the current one.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no item selected, for example on empty space in the list, does
            // nothing.
            if (listBox1.SelectedItem != null)
            {
                DicInfo di = (DicInfo)listBox1.SelectedItem;

                BaseDictWindow bdw;
                // A few dictionaries need extra arguments to GetDictionary, or a different Edit
                // flag. Every ID not named in this chain goes through plain GetDictionary(id) and
                // Edit(false).
                if (di.ID == DictionarysID.sprKindPrefVed)
                    bdw = AppData.Dictionarys.GetDictionary((int)di.ID, 4).Edit(true);
                else if (di.ID == DictionarysID.sprClassification_Signs)
                    bdw = AppData.Dictionarys.GetDictionary((int)di.ID, 570, DateTime.Now).Edit(true);
                else if (di.ID == DictionarysID.sprForeignPerson)
                    bdw = AppData.Dictionarys.GetDictionary((int)di.ID).Edit(true);
                else if (di.ID == DictionarysID.sprParticipantsVED)
                { 
                    // GetDictionary returns the general dictionary type, so the cast is needed to
                    // reach BeginRussian and EndRussian. It throws InvalidCastException if the
                    // dictionary registered under this ID is of another class.
                    BrokerDataClasses.Spr.sprParticipantsVED spr = (sprParticipantsVED)AppData.Dictionarys.GetDictionary((int)di.ID);
                    // Exactly one of the two calls runs on every open, before Edit, depending on
                    // AppData.CountryProgram.
                    if ((int)AppData.CountryProgram == 643)
                        spr.BeginRussian();
                    else
                        spr.EndRussian();
                    // Unlike the other branches, this one calls Edit on the already cast object
                    // instead of a fresh lookup.
                    bdw = spr.Edit(false);
                }
                else if (di.ID == DictionarysID.sprPostsOfficers)
                    bdw = AppData.Dictionarys.GetDictionary((int)di.ID, 570, DateTime.Now.Date).Edit(true);
                else
                    bdw = AppData.Dictionarys.GetDictionary((int)di.ID).Edit(false);

                // Only one editor is hosted at a time. The previous one is detached before the new
                // one is added. Remove does nothing if that element was already taken out by
                // NeedClosing.
                if (fCurrGrid != null)
                    Grid.Children.Remove(fCurrGrid);

                // The editor window itself is never shown. Only its root content (a Grid, or the
                // DockPanel of the regime and participants windows) is borrowed and hosted here.
                fCurrGrid = bdw.Content as UIElement;
                // Attached to the hosted content, so it sees every mouse press inside the editor
                // before the editor's own controls do.
                fCurrGrid.PreviewMouseDown += new MouseButtonEventHandler(fCurrGrid_PreviewMouseDown);
                // Lets the editor ask to be taken down even though its window is never shown or
                // closed.
                bdw.NeedClosing += new EventHandler(frm_NeedClosing);
                // A WPF element can have only one logical parent. Clearing the window's Content
                // releases it, and adding it to Grid first would throw InvalidOperationException.
                bdw.Content = null;
                Grid.Children.Add(fCurrGrid);
                // Grid here names the panel from the XAML, but for SetColumn it resolves to the
                // static attached-property setter of the Grid type. The call order relative to Add
                // does not matter.
                Grid.SetColumn(fCurrGrid, 1);
            }
        }

        /// <summary>
        /// Removes whatever is hosted at that moment. fCurrGrid keeps pointing at the removed
        /// element, so the next double-click's Remove of it is a harmless no-op.
        /// </summary>
        void frm_NeedClosing(object sender, EventArgs e)
        {
            if (fCurrGrid != null)
                Grid.Children.Remove(fCurrGrid);
        }

        /// <summary>
        /// ClickCount is 1 for a single press and 2 or more for a double or triple press. Single
        /// clicks pass through untouched.
        /// </summary>
        void fCurrGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Because this is the tunnelling event, marking it handled stops the matching
            // MouseDown and MouseDoubleClick from reaching the editor's controls. Only handlers
            // registered with handledEventsToo still see it.
            if (e.ClickCount > 1)
                e.Handled = true;
        }

        /// <summary>
        /// Null until the first double-click. Afterwards it always refers to the last editor
        /// content hosted, even after NeedClosing removed it.
        /// </summary>
        UIElement fCurrGrid = null;

        /// <summary>
        /// OverrideCursor is application-wide. While it is set, every element shows this cursor,
        /// whatever its own Cursor property says.
        /// </summary>
        private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
        }

        /// <summary>
        /// Sets another application-wide override, to Arrow, rather than clearing it with null.
        /// Elements' own cursors stay overridden after the splitter is left.
        /// </summary>
        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
