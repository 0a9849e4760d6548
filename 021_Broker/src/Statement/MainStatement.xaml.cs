/*
 * Edits a statement document in a WPF form. Assigning DataSource binds the header fields, totals
 * and check boxes two-way to the document, then binds the goody editors to one entry of its G8
 * list at a time. GoodyIndex is the single switch for the current goody. The combo box, the
 * previous/next/add/delete buttons and the Excel import change the list or the index, then call
 * RefreshNavigationGoodyButtons so the buttons match the new position. Reference fields are filled
 * through dictionary lookups opened by link clicks, double-clicks or F2; each writes the chosen
 * record back into the document and moves focus to the next field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;

using DevExpress.Xpf.Editors;

using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using BrokerDataClasses.Service;
using Broker.SprDlg;
using CommonControl;

namespace Broker.Statement
{
    public partial class MainStatement : UserControl
    {
        private const string ADDED_TEXT = " см. доп. №00 на 00 л.";

        private const string templateMain = "ТД основной лист";

        /// <summary>
        /// Shared layer manager supplied by the host. canvas7_GotKeyboardFocus and Open7
        /// dereference it without a check, so it must be set before focus can reach the G7 area.
        /// </summary>
        public LayerManager fLayerManager;
        public LayerManager LayerManager { get { return fLayerManager; } set { fLayerManager = value; } }

        public MainStatement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every new document assigned or bound here triggers the full control wiring.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static MainStatement()
        {
            PropertyMetadata dpMetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register(
                "DataSource", typeof(BrokerDataClasses.Statement.StatementDoc), typeof(MainStatement), dpMetadata);
        }

        /// <summary>
        /// Thin CLR wrapper over DataSourceProperty. Setting it runs DataSourceChanged; the getter
        /// yields null until a StatementDoc has been assigned.
        /// </summary>
        public BrokerDataClasses.Statement.StatementDoc DataSource
        {
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.Statement.StatementDoc; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Position in DataSource.G8 of the goody shown in the goody editors. Handlers read this
        /// field directly, so it must stay a valid index whenever they can run.
        /// </summary>
        private int goodyIndex;

        /// <summary>
        /// The setter has no range check. The value must lie in 0..G8.Count-1, or the G8 indexer
        /// fails before anything is rebound. It rebinds the goody editors and moves the combo
        /// without raising its change event. Callers still have to call
        /// RefreshNavigationGoodyButtons themselves.
        /// </summary>
        public int GoodyIndex
        {
            get { return goodyIndex; }
            set { goodyIndex = value; BindGoody(DataSource.G8[goodyIndex]); InitComboGoodysIndex(goodyIndex); }
        }

        /// <summary>
        /// Points every goody editor at the given goody with two-way bindings. SetBinding replaces
        /// any earlier binding on the same property, so after a call the editors track only this
        /// goody, and edits go straight into its properties.
        /// </summary>
        private void BindGoody(StatementGoody goody)
        {
            gGoodyName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyTnved.SetBinding(TextEdit.EditValueProperty, new Binding("Tnved") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyQtyMain.SetBinding(NumericEdit.EditValueProperty, new Binding("QtyMain") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyQtyDop.SetBinding(NumericEdit.EditValueProperty, new Binding("QtyDop") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyEdIzmDop.SetBinding(TextEdit.EditValueProperty, new Binding("EdIzmDop") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyCost.SetBinding(NumericEdit.EditValueProperty, new Binding("Cost") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyCurrency.SetBinding(TextEdit.EditValueProperty, new Binding("CurrencyCode") { Source = goody, Mode = BindingMode.TwoWay });
            gGoodyComment.SetBinding(TextEdit.EditValueProperty, new Binding("Comment") { Source = goody, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Rebuilds the combo with 1-based numbers, so combo position i-1 matches G8 index i-1. For
        /// example, three goods give items 1, 2, 3. Call it after every change to the count of G8.
        /// </summary>
        private void FillComboGoodys()
        {
            comboGoodys.Items.Clear();
            for (int i = 1; i <= DataSource.G8.Count; i++)
                comboGoodys.Items.Add(i);
        }

        /// <summary>
        /// The handler is detached around the assignment. Otherwise the GoodyIndex setter, which
        /// calls this method, would re-enter itself through comboGoodys_SelectedIndexChanged.
        /// </summary>
        private void InitComboGoodysIndex(int index)
        {
            comboGoodys.SelectedIndexChanged -= comboGoodys_SelectedIndexChanged;
            comboGoodys.SelectedIndex = index;
            comboGoodys.SelectedIndexChanged += comboGoodys_SelectedIndexChanged;
        }

        /// <summary>
        /// Static change callback. It assumes the new value is a non-null StatementDoc, because
        /// data.G8 is read without a check. First it binds header and total controls, then it
        /// ensures a goody is shown, sets the title and lookup lists, and finally subscribes to the
        /// document's changes.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MainStatement obj = (MainStatement)sender;
            BrokerDataClasses.Statement.StatementDoc data = (BrokerDataClasses.Statement.StatementDoc)e.NewValue;

            obj.gNumber1.SetBinding(TextEdit.EditValueProperty, new Binding("Number1") { Source = data, Mode = BindingMode.TwoWay });
            obj.gDate.SetBinding(TextEdit.EditValueProperty, new Binding("Date") { Source = data, Mode = BindingMode.TwoWay });
            obj.gNumber2.SetBinding(TextEdit.EditValueProperty, new Binding("Number2") { Source = data, Mode = BindingMode.TwoWay });
            obj.g1.SetBinding(TextEdit.EditValueProperty, new Binding("G1") { Source = data, Mode = BindingMode.TwoWay });
            obj.g2.SetBinding(TextEdit.EditValueProperty, new Binding("G2") { Source = data, Mode = BindingMode.TwoWay });
            obj.g3.SetBinding(TextEdit.EditValueProperty, new Binding("G3") { Source = data, Mode = BindingMode.TwoWay });
            obj.g4.SetBinding(TextEdit.EditValueProperty, new Binding("G4") { Source = data, Mode = BindingMode.TwoWay });
            obj.g5.SetBinding(TextEdit.EditValueProperty, new Binding("G5") { Source = data, Mode = BindingMode.TwoWay });
            // This combo is bound by SelectedIndex to an index property on the document, not to a
            // text value. The order of its items must therefore match what G6_inoutInx expects.
            obj.ComboBoxEdit_inout.SetBinding(LookUpEditBase.SelectedIndexProperty, new Binding("G6_inoutInx") { Source = data, Mode = BindingMode.TwoWay });
            obj.g6.SetBinding(TextEdit.EditValueProperty, new Binding("G6") { Source = data, Mode = BindingMode.TwoWay });
            obj.g7.SetBinding(TextEdit.EditValueProperty, new Binding("G7") { Source = data, Mode = BindingMode.TwoWay });
            obj.g9.SetBinding(NumericEdit.EditValueProperty, new Binding("G9") { Source = data, Mode = BindingMode.TwoWay });
            obj.g10.SetBinding(TextEdit.EditValueProperty, new Binding("G10") { Source = data, Mode = BindingMode.TwoWay });
            obj.g11.SetBinding(TextEdit.EditValueProperty, new Binding("G11") { Source = data, Mode = BindingMode.TwoWay });
            obj.g12.SetBinding(TextEdit.EditValueProperty, new Binding("G12") { Source = data, Mode = BindingMode.TwoWay });

            // The totals use document-level properties that share names with the goody ones (Cost,
            // QtyMain and so on), but their Source is the document itself.
            obj.gTotalCost.SetBinding(NumericEdit.EditValueProperty, new Binding("Cost") { Source = data, Mode = BindingMode.TwoWay });
            obj.gTotalCurrency.SetBinding(TextEdit.EditValueProperty, new Binding("CurrencyCode") { Source = data, Mode = BindingMode.TwoWay });
            obj.gTotalQtyMain.SetBinding(NumericEdit.EditValueProperty, new Binding("QtyMain") { Source = data, Mode = BindingMode.TwoWay });
            obj.gTotalQtyDop.SetBinding(NumericEdit.EditValueProperty, new Binding("QtyDop") { Source = data, Mode = BindingMode.TwoWay });
            obj.gTotalEdIzmDop.SetBinding(TextEdit.EditValueProperty, new Binding("EdIzmDop") { Source = data, Mode = BindingMode.TwoWay });

            obj.chkAutocalcG9.SetBinding(CheckBox.IsCheckedProperty, new Binding("AutocalcG9") { Source = data, Mode = BindingMode.TwoWay });

            // An empty document gets one blank goody through AddGoody, which also fills the combo
            // and count. Otherwise those steps run here and the combo is preset to the first
            // entry.
            if (data.G8.Count == 0)
                obj.AddGoody();
            else
            {
                obj.FillComboGoodys();
                obj.txtGoodsCount.Text = data.G8.Count.ToString();
                obj.RefreshNavigationGoodyButtons();
                obj.InitComboGoodysIndex(0);
            }
            // Both branches end on the first goody. For an empty document AddGoody has already
            // chosen index 0, so this simply repeats that choice.
            obj.GoodyIndex = 0;

            obj.chkAllCurrency.SetBinding(CheckBox.IsCheckedProperty, new Binding("AllCurrency") { Source = data, Mode = BindingMode.TwoWay });

            obj.textBlock3.Text = data.DocumentName;
            // The title's left offset depends on DocumentType: 400 when it equals 2, 424 for any
            // other value.
            System.Windows.Controls.Canvas.SetLeft(obj.textBlock3, data.DocumentType == 2 ? 400 : 424);

            StatementDocNames.Load();

            var catalog = BrokerDataClasses.Statement.Catalog.GetItems();
            // Suggestions for g11 and g12 come from the catalog. Empty values are dropped,
            // duplicates removed and the rest sorted ordinally, so each text appears once.
            var list1 = catalog.Where(a => !String.IsNullOrEmpty(a.G11)).Select(a => a.G11).Distinct().OrderBy(a => a).ToList();
            var list2 = catalog.Where(a => !String.IsNullOrEmpty(a.G12)).Select(a => a.G12).Distinct().OrderBy(a => a).ToList();
            obj.g11.ItemsSource = list1;
            obj.g12.ItemsSource = list2;

            // The subscription is made on each document assigned, so Data_PropertyChanged follows
            // the document now being edited.
            data.PropertyChanged += obj.Data_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to AllCurrency. When it becomes true, the current goody's currency code is
        /// passed to SetAllCurrency on the document. Turning it off does nothing here.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllCurrency")
            {
                // Checks that the flag is now on and that an index has been set before it reads
                // G8.
                if (DataSource.AllCurrency && goodyIndex > -1)
                {
                    StatementGoody goody = DataSource.G8[goodyIndex];
                    DataSource.SetAllCurrency(goody.CurrencyCode);
                }
            }
        }

        /// <summary>
        /// Enter acts as the key that moves to the next field, so keyboard entry can go through the
        /// form like Tab.
        /// </summary>
        private const Key KeyInnerTab = Key.Return;

        /// <summary>
        /// Shared key handler for the edit fields. Enter moves focus forward; F2 opens the lookup
        /// that matches the sender, the same one its link or double-click opens.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == KeyInnerTab)
            {
                (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                if (sender == g1)
                    linkG1_Click(null, null);
                else if (sender == g2)
                    linkG2_Click(null, null);
                else if (sender == g3)
                    linkG3_Click(null, null);
                else if (sender == g4)
                    linkG4_Click(null, null);
                else if (sender == g5)
                    linkG5_Click(null, null);
                else if (sender == g6)
                    linkG6_Click(null, null);
                else if (sender == gGoodyTnved)
                    linkGoodyTnved_Click(null, null);
                else if (sender == gGoodyCurrency)
                    linkGoodyCurrency_Click(null, null);
                else if (sender == gGoodyEdIzmDop)
                    linkGoodyTnvedEdIzm_Click(null, null);
                else if (sender == gTotalCurrency)
                    linkTotalCurrency_Click(null, null);
                else if (sender == gTotalEdIzmDop)
                    linkTotalTnvedEdIzm_Click(null, null);
                // F2 is marked handled even when the sender matches none of the listed fields, so
                // it never reaches other handlers from these controls.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts the caret in the first header field once the control is shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(gNumber1);
        }

        public ScrollViewer Scroll { get; set; }
        private void ScrollToEnd()
        {
            if (Scroll != null)
                Scroll.ScrollToEnd();
        }

        /// <summary>
        /// Combo positions equal G8 indices (see FillComboGoodys), so the selected index is used
        /// directly as the new goody index.
        /// </summary>
        private void comboGoodys_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            GoodyIndex = comboGoodys.SelectedIndex;
            RefreshNavigationGoodyButtons();
        }

        /// <summary>
        /// Stepping without a bounds check relies on RefreshNavigationGoodyButtons disabling
        /// Previous at index 0 and Next at the last index.
        /// </summary>
        private void bPrevGoody_Click(object sender, RoutedEventArgs e)
        {
            GoodyIndex--;
            RefreshNavigationGoodyButtons();
        }

        private void bNextGoody_Click(object sender, RoutedEventArgs e)
        {
            GoodyIndex++;
            RefreshNavigationGoodyButtons();
        }

        /// <summary>
        /// After the new blank goody is shown, focus goes to its name so typing can start at once.
        /// </summary>
        private void bAddGoody_Click(object sender, RoutedEventArgs e)
        {
            AddGoody();
            gGoodyName.Focus();
        }

        /// <summary>
        /// Appends a goody created with the document as its argument, rebuilds the combo and count,
        /// then selects the new last entry. For example, with two goods the new one gets index 2
        /// and the combo shows 3.
        /// </summary>
        private void AddGoody()
        {
            StatementGoody goody = new StatementGoody(DataSource);
            DataSource.G8.Add(goody);
            FillComboGoodys();
            txtGoodsCount.Text = DataSource.G8.Count.ToString();

            GoodyIndex = DataSource.G8.Count - 1;
            RefreshNavigationGoodyButtons();
        }

        /// <summary>
        /// Asks for confirmation, showing the 1-based number of the goody. The delete button is
        /// disabled at one goody, so the list keeps at least one entry after removal.
        /// </summary>
        private void bDeleteGoody_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(String.Format("Вы действительно хотите удалить товар №{0}?", goodyIndex + 1), "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DataSource.G8.RemoveAt(goodyIndex);
                FillComboGoodys();
                txtGoodsCount.Text = DataSource.G8.Count.ToString();
                // Chooses the goody to show after removal. Deleting index 2 of 3 leaves 2 goods,
                // and the last branch picks index 1. Deleting index 0 of 3 leaves 2 goods;
                // goodyIndex-1 is -1, so index 0 is picked. When one goody remains, it is always
                // index 0.
                if (DataSource.G8.Count == 1)
                    GoodyIndex = 0;
                else if (DataSource.G8.Count < goodyIndex - 1)
                    GoodyIndex = DataSource.G8.Count - 1;
                else if (goodyIndex - 1 < 0)
                    GoodyIndex = 0;
                else
                    GoodyIndex = goodyIndex - 1;
                RefreshNavigationGoodyButtons();
            }
        }

        /// <summary>
        /// Must run after every change to goodyIndex or to the G8 count. Previous needs an entry
        /// before the current one, Next needs one after it, and Delete needs more than one goody.
        /// </summary>
        private void RefreshNavigationGoodyButtons()
        {
            bPrevGoody.IsEnabled = goodyIndex > 0;
            bNextGoody.IsEnabled = goodyIndex < DataSource.G8.Count - 1;
            bDeleteGoody.IsEnabled = DataSource.G8.Count > 1;
        }

        /// <summary>
        /// Builds a comma-separated description of a participant: short name (or the full name if
        /// that is empty), then the address, then for individuals the identity card and an "ИИН"
        /// number, otherwise a "БИН" number. The isValuePresent flag adds a separator only after
        /// earlier text, so a missing name gives no leading comma. For example, name "A", address
        /// "B", BIN "1" gives "A, B, БИН 1".
        /// </summary>
        private string GetParticipantString(BrokerDataClasses.Spr.sprParticipantsVEDRec obj)
        {
            bool isValuePresent = false;
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(obj.KrName))
            {
                sb.Append(obj.KrName);
                isValuePresent = true;
            }
            else if (!String.IsNullOrEmpty(obj.Name))
            {
                sb.Append(obj.Name);
                isValuePresent = true;
            }
            // The record's string value is recalculated before it is read, so the text reflects
            // the record's current fields.
            obj.Address.ReCalcStringValue();
            string address = obj.Address.StringValue;
            if (!String.IsNullOrEmpty(address))
            {
                if (isValuePresent)
                    sb.Append(", ");
                sb.Append(address);
                isValuePresent = true;
            }
            // For an individual, BIN is labelled "ИИН" and placed after the identity card. For any
            // other participant, no identity card is added and the number is labelled "БИН".
            if (obj.IsFiz)
            {
                obj.IdentityCard.ReCalcStringValue();
                string identityCard = obj.IdentityCard.StringValue;
                if (!String.IsNullOrEmpty(identityCard))
                {
                    if (isValuePresent)
                        sb.Append(", ");
                    sb.Append(identityCard);
                    isValuePresent = true;
                }
                if (!String.IsNullOrEmpty(obj.BIN))
                {
                    if (isValuePresent)
                        sb.Append(", ");
                    sb.AppendFormat("ИИН {0}", obj.BIN);
                    isValuePresent = true;
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(obj.BIN))
                {
                    if (isValuePresent)
                        sb.Append(", ");
                    sb.AppendFormat("БИН {0}", obj.BIN);
                    isValuePresent = true;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as GetParticipantString, but for a foreign-person record. The number always
        /// comes from obj.ITN.BIN and is always labelled "БИН"; there is no identity-card part.
        /// </summary>
        private string GetForeignPersonString(BrokerDataClasses.Spr.sprForeignPersonsRec obj)
        {
            bool isValuePresent = false;
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(obj.KrName))
            {
                sb.Append(obj.KrName);
                isValuePresent = true;
            }
            else if (!String.IsNullOrEmpty(obj.Name))
            {
                sb.Append(obj.Name);
                isValuePresent = true;
            }
            // This record carries no ready address object, so a temporary Address is filled from
            // it to produce the same address text format.
            Address addr = new Address(null);
            addr.Assign(obj);
            addr.ReCalcStringValue();
            string address = addr.StringValue;
            if (!String.IsNullOrEmpty(address))
            {
                if (isValuePresent)
                    sb.Append(", ");
                sb.Append(address);
                isValuePresent = true;
            }
            if (!String.IsNullOrEmpty(obj.ITN.BIN))
            {
                if (isValuePresent)
                    sb.Append(", ");
                sb.AppendFormat("БИН {0}", obj.ITN.BIN);
                isValuePresent = true;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Opens the lookup at the current G1 text, using the document's date. Exec returns true
        /// only when a record was chosen; then the code goes into Number1, the name into G1, and
        /// focus moves on to g2.
        /// </summary>
        private void linkG1_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.G1;

            // The document date is passed to the dictionary lookup in this and several other
            // lookups.
            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprCustomsRec rec = (BrokerDataClasses.Spr.sprCustomsRec)spr.SprRec;
                DataSource.Number1 = rec.CustomsCode;
                DataSource.G1 = rec.Name;
                g2.Focus();
            }
        }

        /// <summary>
        /// Writes a display text "Name Dir-CodeStr" and a key "Direction_CodeStr". IsImport later
        /// reads the first character of that key, so changing its format changes how G3 and G4 are
        /// looked up.
        /// </summary>
        private void linkG2_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.G2SprKey;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(9, 570, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprRegimeRec rec = (BrokerDataClasses.Spr.sprRegimeRec)spr.SprRec;
                DataSource.G2 = String.Format("{0} {1}-{2}", rec.Name, rec.Dir, rec.CodeStr);
                DataSource.G2SprKey = rec.Direction.ToString() + "_" + rec.CodeStr;
                g3.Focus();
            }
        }

        /// <summary>
        /// Reads the first character of G2SprKey. For example, "1_40" gives true and "2_10" gives
        /// false. A null key or one of length 0 or 1 gives true by default.
        /// </summary>
        private bool IsImport()
        {
            bool result = true;
            if (DataSource.G2SprKey != null && DataSource.G2SprKey.Length > 1)
                result = DataSource.G2SprKey.Substring(0, 1) == "1" ? true : false;
            return result;
        }

        /// <summary>
        /// G3 and G4 swap dictionaries depending on IsImport. In the true case G3 comes from the
        /// foreign-persons list, otherwise from the participants list.
        /// </summary>
        private void linkG3_Click(object sender, RoutedEventArgs e)
        {
            if (IsImport())
            {
                StatementSprObject spr = new StatementSprObject();
                spr.Key = DataSource.G3SprKey;
                BrokerDataClasses.Spr.sprForeignPersons dict = (BrokerDataClasses.Spr.sprForeignPersons)BrokerDataClasses.AppData.Dictionarys.GetDictionary(19);
                var list = (System.ComponentModel.BindingList<BrokerDataClasses.Spr.sprForeignPersonsRec>)dict.List;
                // Preselects the record whose ITN.BIN or RNN equals the stored key, so reopening
                // the lookup starts on the earlier choice. If none matches, the default is null.
                BrokerDataClasses.Spr.sprForeignPersonsRec defaultRec = list.FirstOrDefault(a => a.ITN.BIN == DataSource.G3SprKey || a.RNN == DataSource.G3SprKey);

                if (dict.Exec(spr, defaultRec))
                {
                    BrokerDataClasses.Spr.sprForeignPersonsRec rec = (BrokerDataClasses.Spr.sprForeignPersonsRec)spr.SprRec;
                    DataSource.G3 = GetForeignPersonString(rec);
                    // The stored key is ITN.BIN when the record's BIN is non-empty, else RNN.
                    // These are the two values the preselection above matches against.
                    DataSource.G3SprKey = !String.IsNullOrEmpty(rec.BIN) ? rec.ITN.BIN : rec.RNN;
                    g4.Focus();
                }
            }
            else
            {
                // The participants lookup gets the stored key but no preselected record. Its key
                // is BIN when present, else RNN.
                StatementSprObject spr = new StatementSprObject();
                spr.Key = DataSource.G3SprKey;
                if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(spr, null))
                {
                    BrokerDataClasses.Spr.sprParticipantsVEDRec rec = (BrokerDataClasses.Spr.sprParticipantsVEDRec)spr.SprRec;
                    DataSource.G3 = GetParticipantString(rec);
                    DataSource.G3SprKey = !String.IsNullOrEmpty(rec.BIN) ? rec.BIN : rec.RNN;
                    g4.Focus();
                }
            }
        }

        /// <summary>
        /// Mirror of linkG3_Click with the roles swapped: participants when IsImport is true,
        /// foreign persons otherwise. Focus then moves to g5.
        /// </summary>
        private void linkG4_Click(object sender, RoutedEventArgs e)
        {
            if (IsImport())
            {
                StatementSprObject spr = new StatementSprObject();
                spr.Key = DataSource.G4SprKey;
                if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(spr, null))
                {
                    BrokerDataClasses.Spr.sprParticipantsVEDRec rec = (BrokerDataClasses.Spr.sprParticipantsVEDRec)spr.SprRec;
                    DataSource.G4 = GetParticipantString(rec);
                    DataSource.G4SprKey = !String.IsNullOrEmpty(rec.BIN) ? rec.BIN : rec.RNN;
                    g5.Focus();
                }
            }
            else
            {
                StatementSprObject spr = new StatementSprObject();
                spr.Key = DataSource.G4SprKey;

                BrokerDataClasses.Spr.sprForeignPersons dict = (BrokerDataClasses.Spr.sprForeignPersons)BrokerDataClasses.AppData.Dictionarys.GetDictionary(19);
                var list = (System.ComponentModel.BindingList<BrokerDataClasses.Spr.sprForeignPersonsRec>)dict.List;
                BrokerDataClasses.Spr.sprForeignPersonsRec defaultRec = list.FirstOrDefault(a => a.ITN.BIN == DataSource.G4SprKey || a.RNN == DataSource.G4SprKey);

                if (dict.Exec(spr, defaultRec))
                {
                    BrokerDataClasses.Spr.sprForeignPersonsRec rec = (BrokerDataClasses.Spr.sprForeignPersonsRec)spr.SprRec;
                    DataSource.G4 = GetForeignPersonString(rec);
                    DataSource.G4SprKey = !String.IsNullOrEmpty(rec.BIN) ? rec.ITN.BIN : rec.RNN;
                    g5.Focus();
                }
            }
        }

        /// <summary>
        /// G5 always uses the participants dictionary, whatever the value of IsImport.
        /// </summary>
        private void linkG5_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.G5SprKey;
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprParticipantsVEDRec rec = (BrokerDataClasses.Spr.sprParticipantsVEDRec)spr.SprRec;
                DataSource.G5 = GetParticipantString(rec);
                DataSource.G5SprKey = !String.IsNullOrEmpty(rec.BIN) ? rec.BIN : rec.RNN;
                g6.Focus();
            }
        }

        /// <summary>
        /// Country lookup by the document date. The name goes to G6 and the two-letter Latin code
        /// to G6SprKey.
        /// </summary>
        private void linkG6_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.G6SprKey;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprCountryRec rec = (BrokerDataClasses.Spr.sprCountryRec)spr.SprRec;
                DataSource.G6 = rec.Name;
                DataSource.G6SprKey = rec.CodeLat2;
                g7.Focus();
            }
        }

        /// <summary>
        /// async void so the windowed lookup can be awaited. The goody is captured before the
        /// await, so the chosen code goes to the goody that was current when the window opened. The
        /// window is cast to dlgTnvedTree, which requires this dictionary to create that window
        /// type.
        /// </summary>
        private async void linkGoodyTnved_Click(object sender, RoutedEventArgs e)
        {
            StatementGoody goody = DataSource.G8[goodyIndex];
            StatementSprObject spr = new StatementSprObject();
            spr.Key = goody.Tnved;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, regDate);
            BaseDictWindow wnd = dict.NewWindow();
            (wnd as dlgTnvedTree).MinLength = 6;
            (wnd as dlgTnvedTree).CodeToSelect = goody.Tnved;
            // The window is set to start at the goody's current code, with a minimum code length
            // of 6. The code is written back only when the result is true.
            bool result = await dict.ExecWindowed(spr, wnd, false);

            if (result)
            {
                goody.Tnved = ((BrokerDataClasses.Spr.sprTnvedTree)spr.SprRec).Code;
                gGoodyCost.Focus();
            }
        }

        /// <summary>
        /// Sets both the code and the short name of the chosen currency on the current goody, then
        /// moves to the main quantity field.
        /// </summary>
        private void linkGoodyCurrency_Click(object sender, RoutedEventArgs e)
        {
            StatementGoody goody = DataSource.G8[goodyIndex];

            StatementSprObject spr = new StatementSprObject();
            spr.Key = goody.CurrencyCode;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprCurrencyRec rec = (BrokerDataClasses.Spr.sprCurrencyRec)spr.SprRec;
                goody.CurrencyCode = rec.CodeLat;
                goody.CurrencyName = rec.ShortName;
                gGoodyQtyMain.Focus();
            }
        }

        /// <summary>
        /// Stores the unit's short name, not a key, in the goody's EdIzmDop. That value is also
        /// what the next lookup starts from.
        /// </summary>
        private void linkGoodyTnvedEdIzm_Click(object sender, RoutedEventArgs e)
        {
            StatementGoody goody = DataSource.G8[goodyIndex];
            StatementSprObject spr = new StatementSprObject();
            spr.Key = goody.EdIzmDop;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprUnitsRec rec = (BrokerDataClasses.Spr.sprUnitsRec)spr.SprRec;
                goody.EdIzmDop = rec.ShortName;
                gGoodyComment.Focus();
            }
        }

        /// <summary>
        /// Same currency lookup as for a goody, but the code and name are written to the document's
        /// totals.
        /// </summary>
        private void linkTotalCurrency_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.CurrencyCode;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprCurrencyRec rec = (BrokerDataClasses.Spr.sprCurrencyRec)spr.SprRec;
                DataSource.CurrencyCode = rec.CodeLat;
                DataSource.CurrencyName = rec.ShortName;
                gTotalQtyMain.Focus();
            }

        }

        /// <summary>
        /// Unit lookup for the totals. Focus then moves to g9.
        /// </summary>
        private void linkTotalTnvedEdIzm_Click(object sender, RoutedEventArgs e)
        {
            StatementSprObject spr = new StatementSprObject();
            spr.Key = DataSource.EdIzmDop;

            DateTime regDate = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, regDate).Exec(spr, null))
            {
                BrokerDataClasses.Spr.sprUnitsRec rec = (BrokerDataClasses.Spr.sprUnitsRec)spr.SprRec;
                DataSource.EdIzmDop = rec.ShortName;
                g9.Focus();
            }
        }

        /// <summary>
        /// The double-click handlers pass null arguments, which works because none of the lookup
        /// methods reads its sender or event args.
        /// </summary>
        private void g1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG1_Click(null, null);
        }

        private void g2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG2_Click(null, null);
        }

        private void g3_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG3_Click(null, null);
        }

        private void g4_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG4_Click(null, null);
        }

        private void g5_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG5_Click(null, null);
        }

        private void g6_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkG6_Click(null, null);
        }

        private void gGoodyTnved_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkGoodyTnved_Click(null, null);
        }

        private void gGoodyCurrency_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkGoodyCurrency_Click(null, null);
        }

        private void gGoodyEdIzmDop_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkGoodyTnvedEdIzm_Click(null, null);
        }

        private void gTotalCurrency_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkTotalCurrency_Click(null, null);
        }

        private void gTotalEdIzmDop_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkTotalTnvedEdIzm_Click(null, null);
        }

        /// <summary>
        /// Reuses the focus handler, which opens the G7 layer when focus is on linkG7.
        /// </summary>
        private void linkG7_Click(object sender, RoutedEventArgs e)
        {
            canvas7_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Runs when focus enters the G7 area. Nothing happens while the layer manager reports
        /// DoBack, so returning from a layer does not reopen it.
        /// </summary>
        private void canvas7_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG7)
                {
                    Open7();
                    return;
                }

                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                // Covers the g7 field itself and elements whose DataContext is g7. When an eDocs
                // layer is already active, no second one is opened.
                if (fe == g7 || (fe.DataContext == g7))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(eDocs))
                        Open7();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the document allows the extended G7 entry. The eDocs editor gets the
        /// document through a one-way binding on its DataSource.
        /// </summary>
        private void Open7()
        {
            if (!DataSource.IsAllowG7Extended)
                return;

            eDocs o = new eDocs();
            Binding binding = new Binding();
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneWay;
            o.SetBinding(eDocs.DataSourceProperty, binding);

            // Places the layer 10 units right of and below the top-left corner of canvas7, and
            // passes g7 along to AddLayer.
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas7) + 10, (int)Canvas.GetTop(canvas7) + 10, o, g7);
            // Sets logical focus inside the new layer's focus scope to its DefaultElement.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(o), o.DefaultElement);
        }

        private void gGoodyName_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void chkAllCurrency_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Imports goods from Excel into a separate list first, so the document is only touched
        /// when the dialog returns true. False or null leaves G8 unchanged.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            BindingList<StatementGoody> originList = new BindingList<StatementGoody>();

            // Besides the target list, the dialog receives the document, null and false as its
            // arguments.
            bool? imported = ExcelImportDlg.ShowExcelImportDialog(originList, DataSource, null, false);

            if (imported == true)
            {
                // BeginLoad and EndLoad bracket the bulk change. The finally block makes EndLoad
                // run even if adding an item throws.
                DataSource.BeginLoad();
                try
                {
                    // ExcelImportDlg.IsClear chooses between replacing all goods and appending the
                    // imported ones after the existing ones.
                    if (ExcelImportDlg.IsClear)
                        DataSource.G8.Clear();
                    for (int i = 0; i < originList.Count; i++)
                        DataSource.G8.Add(originList[i]);
                }
                finally
                {
                    DataSource.EndLoad();
                    // If the import cleared the list and added nothing, a blank goody keeps the
                    // at-least-one-goody rule, so the index below is never -1.
                    if (DataSource.G8.Count == 0)
                        DataSource.G8.Add(new StatementGoody(DataSource));
                    FillComboGoodys();
                    // After an import the last goody is shown, for example index 4 when two rows
                    // are appended to three goods.
                    GoodyIndex = DataSource.G8.Count - 1;
                    txtGoodsCount.Text = DataSource.G8.Count.ToString();
                    RefreshNavigationGoodyButtons();
                }
            }
        }
    }
}
