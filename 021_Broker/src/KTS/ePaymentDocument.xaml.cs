/*
 * Edits a BindingList of PaymentDocument records in a DevExpress grid and keeps at least one row
 * in it. New rows come from CopyBinFromDT, which copies BIN, organization flag and ITN from the
 * declarant on Gtd_prop that the GB_BinFromGrafa setting picks. A row is added this way when
 * DataSource is assigned an empty list, on Add, when Delete removes the last row, and on Delete
 * All. Two radio buttons mirror IsBIN/IsIIN of the focused row and write the choice back. When the
 * control unloads, rows with no name, number or date are removed from the list last stored by
 * DataSourceChanged.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses.Spr;

namespace Broker.KTS
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Interaction logic for ePaymentDocument.xaml
    /// </summary>
    public partial class ePaymentDocument : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;

        public ePaymentDocument()
        {
            InitializeComponent();
            // Date cells holding DateTime.MinValue are handled as the editor's null value. This is
            // the same value UserControl_Unloaded tests for an empty date.
            var cboxeditor1 = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
            cboxeditor1.NullValue = DateTime.MinValue;
            cPrDocumentDate.EditSettings = cboxeditor1;
            // Both RNN links inside eITN1 open the participant dictionary through the same path as
            // linkBIN.
            eITN1.linkRNN.Click += OnLinkRnnOnClick;
            eITN1.linkRNN1.Click += OnLinkRnnOnClick;
        }

        private void OnLinkRnnOnClick(object sender, RoutedEventArgs e)
        {
            OpenSprav();
        }

        static ePaymentDocument()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            // The default value is null, so the callback runs only when the value really changes.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BindingList<PaymentDocument>), typeof(ePaymentDocument), metadata);
        }


        public BindingList<PaymentDocument> DataSource
        {
            get { return (BindingList<PaymentDocument>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Static, so it holds the list from the most recent DataSourceChanged across all
        /// instances. UserControl_Unloaded prunes that list, not DataSource.
        /// </summary>
        static BindingList<PaymentDocument> data;

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw (new Exception("ePaymentDocument.DataSource не может быть null."));

            ePaymentDocument root = (ePaymentDocument)sender;
            if (e.NewValue is BindingList<PaymentDocument>)
            {
                data = (BindingList<PaymentDocument>)e.NewValue;
                root.eITN1.RnnAsLink = true;

                // An empty list gets one pre-filled record so the grid always has row 0 to focus
                // below. This calls Gtd_prop, so Gtd_prop must be set before DataSource is
                // assigned.
                if (data.Count == 0)
                {
                    PaymentDocument n = new PaymentDocument(null);
                    root.CopyBinFromDT(n);
                    data.Add(n);
                }

                root.grid.ItemsSource = data;

                root.grid.View.FocusedRow = data[0];


            }
            else
            {
                throw (new Exception("ePaymentDocument.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\""));
            }
        }


        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is tested. Input "7" passes, while "a"
            // is marked handled and never reaches the editor.
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            OpenSprav();
        }

        private void OpenSprav()
        {
            object r = grid.GetFocusedRow();
            if (r != null)
            {
                // Dictionary 20 first looks up the record that matches the focused row and then
                // runs with that record. Afterwards the radio buttons are read again from the row.
                sprParticipantsVEDRec rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(r) as sprParticipantsVEDRec;
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(r, rec);
                updateRB();
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Shift+Enter (either Shift key) moves focus back and plain Enter moves it
                // forward. Both refresh the binding first and consume the key.
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Besides going back a layer, this clears the manager's LastLayerTypeName.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));

            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void linkSP_Click(object sender, RoutedEventArgs e)
        {
            object r = grid.GetFocusedRow();
            if (r != null)
            {
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8).Exec(r, null);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            int i = 0;
            // i advances only when a row is kept, because RemoveAt shifts the next row into slot
            // i. With [blank, blank, filled], index 0 is removed twice, then the filled row is
            // kept at i=0 and the loop ends at i=1.
            while (i < data.Count)
            {
                if ((string.IsNullOrEmpty(data[i].PrDocumentName)) && (string.IsNullOrEmpty(data[i].PrDocumentNumber)) && (data[i].PrDocumentDate == DateTime.MinValue))
                    data.RemoveAt(i);
                else
                    i++;
            }
        }

        /// <summary>
        /// Read by CopyBinFromDT, so it must be set before any row is created.
        /// </summary>
        public GTD Gtd_prop { get; set; }

        private void bt_add_Click(object sender, RoutedEventArgs e)
        {
            PaymentDocument item = new PaymentDocument(null);
            CopyBinFromDT(item);
            DataSource.Add(item);
           FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePrDocumentNumber);
            grid.View.FocusedRow = item;

        }

        private void CopyBinFromDT(PaymentDocument paymentDocument)
        {
            Declarant declarant;
            // The setting picks the declarant: "2", "8" and "9" select g2, g8 and g9. Any other
            // value, null included, falls back to g14.
            switch (BrokerDataClasses.AppData.Properties.GBProperty.GB_BinFromGrafa)
            {
                case "2":
                    declarant = Gtd_prop.g2;
                    break;
                case "8":
                    declarant = Gtd_prop.g8;
                    break;
                case "9":
                    declarant = Gtd_prop.g9;
                    break;
                default:
                    declarant = Gtd_prop.g14;
                    break;
            }
            // IsBIN and IsIIN are always set as opposites from IsOrganization. The ITN is assigned
            // from the declarant's ITN, then its BIN is overwritten with the declarant's BIN.
            paymentDocument.BIN = declarant.BIN;
            paymentDocument.IsBIN = declarant.IsOrganization;
            paymentDocument.IsIIN = !declarant.IsOrganization;
            paymentDocument.ITN.Assign(declarant.ITN);
            paymentDocument.ITN.BIN = declarant.BIN;
        }

        private void bt_del_Click(object sender, RoutedEventArgs e)
        {
            PaymentDocument item = grid.GetFocusedRow() as PaymentDocument;
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBoxResult dr = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr == MessageBoxResult.Yes)
                {
                    DataSource.Remove(item);
                    // Removing the only row puts a fresh pre-filled row in its place, so the list
                    // never stays empty.
                    if (DataSource.Count == 0)
                    {
                        PaymentDocument n = new PaymentDocument(null);
                        CopyBinFromDT(n);
                        DataSource.Add(n);
                        grid.View.FocusedRow = DataSource[0];
                    }
                }
            }
        }

        private void bt_delall_Click(object sender, RoutedEventArgs e)
        {
            PaymentDocument item = grid.GetFocusedRow() as PaymentDocument;
            // The question is asked even when only the placeholder row exists. On Yes the list is
            // cleared and refilled with one fresh row.
            MessageBoxResult dr = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dr == MessageBoxResult.Yes)
            {
                DataSource.Clear();
                PaymentDocument n = new PaymentDocument(null);
                CopyBinFromDT(n);
                DataSource.Add(n);
                grid.View.FocusedRow = DataSource[0];
            }
        }

        private void TableView_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            updateRB();
        }

        private void updateRB()
        {
            PaymentDocument doc = grid.GetFocusedRow() as PaymentDocument;
            if (doc != null)
            {
                // The handlers are detached while the buttons are set from code. Otherwise setting
                // rbBIN would fire rbBIN_Checked while rbIIN still shows the previous row, which
                // would write a mixed pair into doc.
                rbBIN.Checked -= rbBIN_Checked;
                rbIIN.Checked -= rbBIN_Checked;
                rbBIN.IsChecked = doc.IsBIN;
                rbIIN.IsChecked = doc.IsIIN;
                rbBIN.Checked += rbBIN_Checked;
                rbIIN.Checked += rbBIN_Checked;
            }
        }

        /// <summary>
        /// Serves both radio buttons. It always stores the state of both, so IsBIN and IsIIN stay
        /// the same as the buttons.
        /// </summary>
        private void rbBIN_Checked(object sender, RoutedEventArgs e)
        {
            PaymentDocument doc = grid.GetFocusedRow() as PaymentDocument;
            if (doc != null)
            {
                doc.IsBIN = rbBIN.IsChecked == true;
                doc.IsIIN = rbIIN.IsChecked == true;
            }
        }
    }
}
