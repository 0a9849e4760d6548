/*
 * Lets the user pick a price list in a combo box, lists that price list's services in a grid, and
 * saves each service row as soon as it is edited. The DataSource setter fills the combo and
 * preselects one fixed record. A change of selection loads the services for the chosen ID through
 * AppData.Dictionarys, binds them to the grid and hooks their ListChanged event, which calls Save
 * on the edited row. fLockServicesListChanged mutes that hook while the grid is being rebound.
 * Buttons add and delete services, create a price list with a direct SQL insert and rename one
 * through Save, and Unloaded unhooks the event.
 */
using Broker.CommonControls;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using BaseDict;
using System.Data.SqlClient;
using BrokerDataClasses.Service;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgServices.xaml
    /// </summary>
    public partial class DlgPrices : BaseDictWindow
    {
        /// <summary>
        /// Service dictionary for the selected price list, replaced on every selection change; its
        /// List is both the grid's ItemsSource and the list whose ListChanged is hooked.
        /// </summary>
        private sprService fServices;
        /// <summary>
        /// True only while cbPrices_SelectedIndexChanged rebinds the grid, so ServicesListChanged
        /// ignores list events raised during that time.
        /// </summary>
        private bool fLockServicesListChanged;

        /// <summary>
        /// Does not call InitializeComponent, so the named controls stay unset when the window is
        /// built this way; the BaseDictionary constructor builds the UI.
        /// </summary>
        public DlgPrices()
        {
        }

        public DlgPrices(BaseDictionary aDict)
            : base(aDict)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the combo's items as an IBindingList; a source that does not implement
        /// IBindingList reads back as null.
        /// </summary>
        public override IBindingList DataSource
        {
            get
            {
                return cbPrices.ItemsSource as IBindingList;
            }
            set
            {
                cbPrices.ItemsSource = value;
                if (value != null)
                {
                    // The setter selects the first record whose ID equals this fixed GUID and
                    // stops looking; if no record matches, the combo's selection is left as it
                    // was.
                    Guid prActID = Guid.Parse("{673ED1A5-D53E-4C99-B472-F7C7B4D349FD}");
                    foreach (sprPriceRec lRec in value)
                    {
                        if (lRec.ID.Equals(prActID))
                        {
                            cbPrices.SelectedItem = lRec;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the focused row from the grid but writes it through the view's FocusedRow.
        /// </summary>
        public override Object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow();
            }

            set
            {
                view.FocusedRow = value;
            }
        }

        /// <summary>
        /// Always reports false, and the setter discards any assigned value.
        /// </summary>
        public override bool IsModal
        {
            get
            {
            	return false;
            }
            set
            {
            }
        }


        private void cbPrices_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            fLockServicesListChanged = true;
            try
            {
                sprPriceRec lRec = cbPrices.SelectedItem as sprPriceRec;
                if (lRec != null)
                {
                    // Asks dictionary 52 for the services of the chosen price list, passing the
                    // price ID as the argument, and casts the result to sprService; a result of
                    // another type throws InvalidCastException.
                    fServices = (sprService)AppData.Dictionarys.GetDictionary(52, new object[] { lRec.ID });
                    if (fServices != null)
                    {
                        // Removing the handler before adding it again keeps exactly one
                        // subscription when the same list object comes back; removing a handler
                        // that was never added does nothing.
                        fServices.List.ListChanged -= new ListChangedEventHandler(ServicesListChanged);
                    }
                    grid.ItemsSource = fServices.List;
                    if (fServices.List.Count > 0)
                    {
                        // Focuses the first service so the edit fields show a record at once; an
                        // empty list leaves the focus unchanged.
                        view.FocusedRow = fServices.List[0]; 
                    }
                    if (fServices != null)
                    {
                        fServices.List.ListChanged += new ListChangedEventHandler(ServicesListChanged);
                    }
                }
                else
                {
                    fServices = null;
                    grid.ItemsSource = null;
                }
            }
            finally
            {
                // The finally block clears the lock even if loading throws, so later edits are
                // still saved.
                fLockServicesListChanged = false;
            }
        }

        /// <summary>
        /// Saves only on ItemChanged, using e.NewIndex to find the row, and only when a price list
        /// is selected; adds, deletions and resets are not saved by this handler.
        /// </summary>
        private void ServicesListChanged(object sender, ListChangedEventArgs e)
        {
            if (fLockServicesListChanged)
            {
                return;
            }
            sprPriceRec lRec = cbPrices.SelectedItem as sprPriceRec;
            if (lRec == null)
            {
                return;
            }
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                ((SaveObject)fServices.List[e.NewIndex]).Save();
            }
        }

        
        /// <summary>
        /// Fills the unbound currency column on read requests only. A true NDSTenge shows "теңге",
        /// otherwise "у.е."; a null field value converts to false and so shows "у.е.".
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                bool isNDSTenge = Convert.ToBoolean(e.GetListSourceFieldValue("NDSTenge"));
                if (isNDSTenge)
                {
                    e.Value = "теңге";
                }
                else
                {
                    e.Value = "у.е.";
                }
            }
        }

        /// <summary>
        /// Adds a service to the selected price list, which must exist first. If the focused row
        /// already has an empty name, that row is reused and nothing is added, so repeated clicks
        /// never pile up blank rows.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            sprPriceRec lPrice = cbPrices.SelectedItem as sprPriceRec;
            if (lPrice == null)
            {
                MessageBox.Show(this, "Выберите прейскурант!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            sprServiceRec lRec = grid.GetFocusedRow() as sprServiceRec;
            if (lRec == null || !String.IsNullOrEmpty(lRec.Name))
            {
                lRec = new sprServiceRec();
                lRec.PriceID = lPrice.ID;
                // Adding raises ListChanged with ItemAdded, which ServicesListChanged does not
                // save; the row is saved once one of its fields is later changed.
                fServices.List.Add(lRec);
                view.FocusedRow = lRec;
                // Moves the keyboard to the name editor so the new row can be named at once.
                eName.Focus();
            }
        }

        /// <summary>
        /// Deletes the focused service through the dictionary after a Yes answer; with no focused
        /// row it only shows a warning.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            sprServiceRec lRec = grid.GetFocusedRow() as sprServiceRec;
            if (lRec != null)
            {
                MessageBoxResult lRes = MessageBox.Show("Вы действительно хотите удалить выбранную услугу?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (lRes == MessageBoxResult.Yes)
                {
                    fServices.Delete(lRec);
                    grid.Focus();
                }
            }
            else
            {
                MessageBox.Show("Выберите услугу!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Creates a price list. The input box opens with a prompt text already selected, so typing
        /// replaces it. Cancelling or closing the box without a result does nothing.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            InputWindow lWin = new InputWindow();
            lWin.Owner = this;
            lWin.Title = "Наименование прейскуранта";
            lWin.tbValue.Text = "Введите наименование";
            Keyboard.Focus(lWin.tbValue);
            lWin.tbValue.SelectAll();
            lWin.ShowDialog();
            if (lWin.DialogResult.HasValue)
            {
                if (lWin.DialogResult.Value)
                {
                    Guid ID = Guid.NewGuid();
                    // Inserts into actprice on the shared MSSQLUtils.Connection with the new ID as
                    // a string; a null name is sent as DBNull. The insert runs before the
                    // in-memory add, so if it throws, the combo is left unchanged.
                    SqlCommand lCmd = new SqlCommand("insert into actprice (id, name) values (@id, @name)", MSSQLUtils.Connection);
                    lCmd.Parameters.AddWithValue("@id", ID.ToString());
                    lCmd.Parameters.AddWithValue("@name", (object)lWin.tbValue.Text ?? DBNull.Value);
                    lCmd.ExecuteNonQuery();

                    sprPriceRec lRec = new sprPriceRec();
                    lRec.ID = ID;
                    lRec.Name = lWin.tbValue.Text;
                    // Adds the record to the combo's list and selects it, which also makes it the
                    // price list whose services are shown.
                    DataSource.Add(lRec);
                    cbPrices.SelectedItem = lRec;
                }
            }

        }

        /// <summary>
        /// Renames the selected price list, starting the input box from the current display text;
        /// it needs OK and a selected item.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            InputWindow lWin = new InputWindow();
            lWin.Owner = this;
            lWin.Title = "Наименование прейскуранта";
            lWin.tbValue.Text = cbPrices.DisplayText;
            lWin.ShowDialog();
            if (lWin.DialogResult.HasValue)
            {
                // Indexes DataSource by the combo's SelectedIndex, so the combo's order must match
                // the list's order; Save then writes the new name.
                if (lWin.DialogResult.Value && cbPrices.SelectedIndex >= 0)
                {
                    (DataSource[cbPrices.SelectedIndex] as sprPriceRec).Name = lWin.tbValue.Text;
                    (DataSource[cbPrices.SelectedIndex] as sprPriceRec).Save();
                }
            }
        }

        /// <summary>
        /// Unhooks ServicesListChanged so the service list stops calling into this window after it
        /// is unloaded.
        /// </summary>
        private void BaseDictWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (fServices != null)
            {
                fServices.List.ListChanged -= new ListChangedEventHandler(ServicesListChanged);
            }
        }

        /// <summary>
        /// Opens dictionary 2 with the focused service passed to Exec; with no focused row nothing
        /// happens.
        /// </summary>
        private void linkUnit_Click(object sender, RoutedEventArgs e)
        {
            sprServiceRec lRec = grid.GetFocusedRow() as sprServiceRec;
            if (lRec != null)
            {
                AppData.Dictionarys.GetDictionary(2).Exec(lRec);
            }
        }

        /// <summary>
        /// Hands the link to the system's default handler through Process.Start.
        /// </summary>
        private void linkDownloadGsvsDictionary_Click(object sender, RoutedEventArgs e)
        {
            // Скачиваем справочник с ГСВС
            System.Diagnostics.Process.Start("https://www.vendor.example/upload/Publication/%D0%A1%D0%BF%D1%80%D0%B0%D0%B2%D0%BE%D1%87%D0%BD%D0%B8%D0%BA%20%D0%93%D0%A1%D0%92%D0%A1-05-02-2024-17-19-50.xlsx");
        }

        /// <summary>
        /// Opens the GSVS picker at the focused service's current code. On OK with a focused item,
        /// its code and name are copied into the service; cancelling or having no focused item
        /// leaves the service unchanged.
        /// </summary>
        private void linkGsvs_Click(object sender, RoutedEventArgs e)
        {
            sprServiceRec lRec = grid.GetFocusedRow() as sprServiceRec;
            if (lRec != null)
            {
                DlgGSVS lDlg = new DlgGSVS(lRec.CodeGsvs);
                lDlg.Owner = this;
                bool? lRes = lDlg.ShowDialog();
                if (lRes == true)
                {
                    GSVSItem lItem = lDlg.GetFocusedRow() as GSVSItem;
                    if (lItem != null)
                    {
                        lRec.CodeGsvs = lItem.Code;
                        lRec.NameGsvs = lItem.Name;
                    }
                }
            }
        }
    }
}
