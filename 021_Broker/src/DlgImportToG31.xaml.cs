/*
 * A WPF dialog that gathers one set of goods details and a free-form goods name, then appends
 * entries to the GoodsGroupDescription given to its constructor. The constructor builds a Unit
 * dated by the document date and binds its Code and ShortName two-way to the two unit editors, so
 * the unit dictionary and typing both work on that one object. On OK the input is checked, the
 * name is cut into pieces, each piece becomes a GoodsGroupInformation filled from the same fields,
 * and empty entries are pruned from the target list. Enter and Shift+Enter move focus between
 * editors, and F2 opens the unit dictionary.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для DlgImportToG31.xaml
    /// </summary>
    public partial class DlgImportToG31 : Window
    {
        /// <summary>
        /// Target description whose List receives the new entries; its document date also picks the
        /// unit dictionary and dates funit.
        /// </summary>
        public GoodsGroupDescription fdata;

        /// <summary>
        /// Working unit shared by both unit editors through bindings, by the dictionary call, and
        /// by FillGGD, which passes it to each new entry's Unit.Assign.
        /// </summary>
        private Unit funit;


        public DlgImportToG31(GoodsGroupDescription data)
        {
            InitializeComponent();
            fdata = data;
            // funit must exist before eUnit_Loaded, because the bindings created there use it as
            // their source.
            funit = new Unit(null, BrokerDataClasses.Service.GTDService.GetDocumentDate(fdata));
            eUnit_Loaded();
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender == eCodeEdIzm) || (sender == eNameEdIzm))
            {
                // Double-clicking either unit editor opens the same dictionary as the link, with
                // no sender or event arguments.
                linkCodeEdIzm_Click(null, null);
            }
        }

        private void linkCodeEdIzm_Click(object sender, RoutedEventArgs e)
        {
            DateTime d = BrokerDataClasses.Service.GTDService.GetDocumentDate(fdata);
            // The dictionary is chosen for the document date and run against funit, the object
            // both unit editors are bound to; afterwards focus jumps to the manufacturer field.
            AppData.Dictionarys.GetDictionary(BrokerDataClasses.ModalDictionaryName.UnitDictionary,
                                                d).Exec(funit, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eManufacturer);            
        }

        private void eUnit_Loaded()
        {
            // Bindings are built in code because their source is the private funit field; TwoWay
            // lets a typed code or short name reach funit, and from there every entry built on OK.
            System.Windows.Data.Binding bind = new System.Windows.Data.Binding("Code");
            bind.Source = funit;
            bind.Mode = System.Windows.Data.BindingMode.TwoWay;
            eCodeEdIzm.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

            bind = new System.Windows.Data.Binding("ShortName");
            bind.Source = funit;
            bind.Mode = System.Windows.Data.BindingMode.TwoWay;
            eNameEdIzm.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);
        }

        #region Обработка KeyDown

        /// <summary>
        /// Shared key handler: Enter moves focus forward and Shift+Enter backward, each after
        /// refreshing the sender's binding; F2 opens the unit dictionary, but only from the two
        /// unit editors.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                // The Shift branch returns after marking the key handled; without the return the
                // block below would also run and move focus straight back forward.
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Broker.Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            if (e.Key == Key.F2)
            {
                if ((sender == eCodeEdIzm) || (sender == eNameEdIzm))
                    linkCodeEdIzm_Click(null, null);
            }
        }

        /// <summary>
        /// Forces upper-case input in the inner editable TextBox of four combo boxes; the box is
        /// looked up by the template part name, and when the template has no such part the control
        /// is left unchanged.
        /// </summary>
        private void g_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender == eManufacturer)
            {
                var x = eManufacturer.Template.FindName("PART_EditableTextBox", eManufacturer) as TextBox;
                if (x != null)
                {
                    x.CharacterCasing = CharacterCasing.Upper;
                }
            }
            else if (sender == eTradeMark)
            {
                var x = eTradeMark.Template.FindName("PART_EditableTextBox", eTradeMark) as TextBox;
                if (x != null)
                {
                    x.CharacterCasing = CharacterCasing.Upper;
                }
            }
            else if (sender == eGoodsMark)
            {
                var x = eGoodsMark.Template.FindName("PART_EditableTextBox", eGoodsMark) as TextBox;
                if (x != null)
                {
                    x.CharacterCasing = CharacterCasing.Upper;
                }
            }
            else if (sender == eGoodsModel)
            {
                var x = eGoodsModel.Template.FindName("PART_EditableTextBox", eGoodsModel) as TextBox;
                if (x != null)
                {
                    x.CharacterCasing = CharacterCasing.Upper;
                }
            }
        }

        #endregion

        /// <summary>
        /// Enter handler that opens the unit dictionary first when a quantity is filled but the
        /// unit code is empty; for example quantity "10" with no unit opens the dictionary, then
        /// focus moves on.
        /// </summary>
        private void ClassKeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);
                if (!String.IsNullOrEmpty(eQuantity.Text) && String.IsNullOrEmpty(eCodeEdIzm.Text))
                {
                    linkCodeEdIzm_Click(null, null);
                }
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the current field texts into the given entry. An empty quantity becomes 0 and an
        /// empty release date leaves DateVyp untouched; non-empty values are parsed with the
        /// current culture, which button1_Click has already checked with TryParse.
        /// </summary>
        private void FillGGD(BrokerDataClasses.GoodsGroupInformation item)
        {

            item.GoodsSort = eGoodsSort.Text;
            item.Manufacturer = eManufacturer.Text;
            item.TradeMark = eTradeMark.Text;
            item.GoodsModel = eGoodsModel.Text;
            item.GoodsMark = eGoodsMark.Text;
            item.GoodsMarking = eGoodsMarking.Text;
            item.GoodsStandard = eGoodsStandard.Text;
            item.GoodsSort = eGoodsSort.Text;
            item.Dimensions = eDimensions.Text;
            item.Unit.Assign(funit);
            if (String.IsNullOrEmpty(eQuantity.Text))
                item.Quantity = 0;
            else
                item.Quantity = Convert.ToDecimal(eQuantity.Text);

            if (!String.IsNullOrEmpty(eDateVyp.Text))
                item.DateVyp = Convert.ToDateTime(eDateVyp.Text);

            // Walks the list backward so that removing an entry does not shift entries not yet
            // visited. It runs before the caller adds the new entry, so that entry is only checked
            // on a later call.
            if (fdata.List.Count > 0)
            {
                for (int i = fdata.List.Count - 1; i >= 0; i--)
                {
                    if (fdata.List[i].IsEmpty)
                    {
                        fdata.List.Remove(fdata.List[i]);
                    }

                }
            }            

        }

        #region Обработка ButtonClick


        /// <summary>
        /// OK handler: validates, splits the goods name into entries, appends them to fdata.List
        /// and closes.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            decimal qCheck;
            DateTime dCheck;
            // Empty quantity or date is allowed; a non-empty value that does not parse shows a
            // message and keeps the dialog open with the list untouched.
            if ((!String.IsNullOrEmpty(eQuantity.Text) && !Decimal.TryParse(eQuantity.Text, out qCheck))
                || (!String.IsNullOrEmpty(eDateVyp.Text) && !DateTime.TryParse(eDateVyp.Text, out dCheck)))
            {
                MessageBox.Show("Неверное значение количества или даты выпуска.");
                return;
            }
            AppData.SetWaitCursor();
            // Largest piece length; the loop below keeps cutting while at least this many
            // characters remain.
            int maxlength = 1050;

            GoodsGroupInformation item;
            string sTemp = "";
            string sourceText = TextNameGoods.Text;
            // Line breaks (CR LF pairs only) and tabs become spaces, so a multi-line paste turns
            // into one line before it is cut.
            sourceText = sourceText.Replace("\r\n", " ");
            sourceText = sourceText.Replace("\t", " ");
            // Each pass takes the prefix returned by GetTextLength and drops that many characters
            // from the front. If every piece were exactly 1050 characters, a 2500-character name
            // would give entries of 1050, 1050 and 400.
            while (sourceText.Length >= maxlength)
            {
                item = new GoodsGroupInformation();

                sTemp = RepoLibrary.TextUtil.GetTextLength(sourceText, maxlength);
                // An empty piece clears the rest of the text, which ends the loop instead of
                // repeating forever.
                if (sTemp.Length > 0)
                {
                    sourceText = sourceText.Substring(sTemp.Length);
                }
                else
                    sourceText = "";

                item.GoodsName = (sTemp);
                FillGGD(item);
                fdata.List.Add(item);
            }
            // The tail shorter than maxlength becomes the last entry; an empty goods name adds no
            // entry at all, yet the dialog still closes.
            if (sourceText.Length > 0)
            {
                item = new GoodsGroupInformation();
                item.GoodsName = (sourceText);
                FillGGD(item);
                fdata.List.Add(item);
            }
                // The wait cursor is reset only after the window has closed.
                this.Close();
            AppData.SetDefaultCursor();
        }


        #endregion

        /// <summary>
        /// Pastes the clipboard into the name box, then upper-cases the whole text, not only the
        /// pasted part.
        /// </summary>
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            TextNameGoods.Paste();
            if (TextNameGoods.Text != null) TextNameGoods.Text = TextNameGoods.Text.ToUpper();
        }

        /// <summary>
        /// Cancel closes without adding entries or pruning fdata.List.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reaches the combo box's inner TextBox through its automation peer and caps it at 150
        /// characters; nothing changes unless the peer has exactly one TextBox child.
        /// </summary>
        private void eManufacturer_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Automation.Peers.ComboBoxAutomationPeer peer = new System.Windows.Automation.Peers.ComboBoxAutomationPeer((ComboBox)sender);
            List<System.Windows.Automation.Peers.AutomationPeer> chld = peer.GetChildren();
            if ((chld != null) && (chld.Count == 1) && (chld[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer))
                ((TextBox)(((System.Windows.Automation.Peers.TextBoxAutomationPeer)(chld[0])).Owner)).MaxLength = 150;
        }

        private void eTradeMark_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Automation.Peers.ComboBoxAutomationPeer peer = new System.Windows.Automation.Peers.ComboBoxAutomationPeer((ComboBox)sender);
            List<System.Windows.Automation.Peers.AutomationPeer> chld = peer.GetChildren();
            if ((chld != null) && (chld.Count == 1) && (chld[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer))
                ((TextBox)(((System.Windows.Automation.Peers.TextBoxAutomationPeer)(chld[0])).Owner)).MaxLength = 150;
        }

        /// <summary>
        /// Same lookup as for manufacturer, but goods mark and model are capped at 50 characters.
        /// </summary>
        private void eGoodsMark_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Automation.Peers.ComboBoxAutomationPeer peer = new System.Windows.Automation.Peers.ComboBoxAutomationPeer((ComboBox)sender);
            List<System.Windows.Automation.Peers.AutomationPeer> chld = peer.GetChildren();
            if ((chld != null) && (chld.Count == 1) && (chld[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer))
                ((TextBox)(((System.Windows.Automation.Peers.TextBoxAutomationPeer)(chld[0])).Owner)).MaxLength = 50;
        }

        private void eGoodsModel_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Automation.Peers.ComboBoxAutomationPeer peer = new System.Windows.Automation.Peers.ComboBoxAutomationPeer((ComboBox)sender);
            List<System.Windows.Automation.Peers.AutomationPeer> chld = peer.GetChildren();
            if ((chld != null) && (chld.Count == 1) && (chld[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer))
                ((TextBox)(((System.Windows.Automation.Peers.TextBoxAutomationPeer)(chld[0])).Owner)).MaxLength = 50;
        }
    }
}
