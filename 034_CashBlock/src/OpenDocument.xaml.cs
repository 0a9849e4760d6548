/*
 * Window that lists act documents loaded from the database, newest first, and lets the user open
 * one, start a copy of one, or delete one. The constructor loads the rows once into a BindingList
 * bound to the grid, so removing an item also removes its grid row. A caller learns the choice
 * after the dialog closes: DialogResult is true for open or copy, SelectedDocument gives the
 * focused row, and IsCreateCopy tells the two apart. Opening needs a lock from DocLocker; copying
 * takes none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using BrokerDataClasses;
using System.ComponentModel;

namespace CashBlock
{
    /// <summary>
    /// Логика взаимодействия для OpenDocument.xaml
    /// </summary>
    public partial class OpenDocument : Window
    {
        /// <summary>
        /// Source for the grid; a BindingList is used so that the Clear, Add and Remove calls made
        /// here show up in the grid.
        /// </summary>
        public BindingList<DocData> DocList;

        public OpenDocument()
        {
            InitializeComponent();
            DocList = new BindingList<BrokerDataClasses.DocData>();
            GTDListGrid.ItemsSource = DocList;

            // The list is filled only here; changes made elsewhere show up only when the dialog is
            // opened again.
            FillDocDataList();
            view.ShowFilterPanelMode = DevExpress.Xpf.Grid.ShowFilterPanelMode.ShowAlways;
            // Applies the radio-button state so the grid opens with the matching owner filter.
            SetFilter();
        }

        /// <summary>
        /// Reads every actdoc row with its user name from the left join, and maps each one into a
        /// DocDataCashBlock. Receiver goes to forwarder, the three money columns go to Reserve1 to
        /// Reserve3 as text, and the two flags go to Logical1 and Logical2.
        /// </summary>
        private void FillDocDataList()
        {
            DocList.Clear();
            SqlCommand command = new SqlCommand("select act.id,act.createdate,act.userid,act.numid,act.receiver,act.nondscost,act.nds,act.price,act.isinvoice,act.isreport,u.Name as [user] from actdoc act " +
                                "left join users u on u.id=act.UserID "+
                                "order by CreateDate desc", Sector.Core.MSSQLUtils.Connection);
            using (SqlDataReader table = command.ExecuteReader())
            {
                while (table.Read())
                {
                    DocDataCashBlock docdata = new DocDataCashBlock();
                    // EndLoad sits in a finally block, so the object leaves load mode even if a
                    // cast throws part way through the row.
                    docdata.BeginLoad();
                    try
                    {
                        // ID is cast without a DBNull check, so every row must have a Guid id.
                        docdata.ID = (Guid)table["ID"];
                        if (table["CreateDate"] != DBNull.Value)
                        {
                            docdata.CreateDate = Convert.ToDateTime(table["CreateDate"]);
                        }
                        if (table["UserID"] != DBNull.Value)
                        {
                            docdata.UserID = (Guid)table["UserID"];
                        }
                        if (table["User"] != DBNull.Value)
                        {
                            docdata.User = (string)table["User"];
                        }
                        if (table["NumID"] != DBNull.Value)
                        {
                            docdata.NumID = (String)table["NumID"];
                        }
                        if (table["Receiver"] != DBNull.Value)
                        {
                            docdata.forwarder = (string)table["Receiver"];
                        }
                        if (table["NoNDSCost"] != DBNull.Value)
                        {
                            // With the "0.##" format, a value of 12.50 becomes "12.5" and 100.00
                            // becomes "100".
                            docdata.Reserve1 = ((decimal)table["NoNDSCost"]).ToString("0.##");
                        }
                        if (table["NDS"] != DBNull.Value)
                        {
                            docdata.Reserve2 = ((decimal)table["NDS"]).ToString("0.##");
                        }
                        if (table["Price"] != DBNull.Value)
                        {
                            docdata.Reserve3 = ((decimal)table["Price"]).ToString("0.##");
                        }
                        if (table["IsInvoice"] != DBNull.Value)
                        {
                            docdata.Logical1 = (bool)table["IsInvoice"];
                        }
                        if (table["IsReport"] != DBNull.Value)
                        {
                            docdata.Logical2 = (bool)table["IsReport"];
                        }

                    }
                    finally
                    {
                        docdata.EndLoad();
                    }

                    DocList.Add(docdata);
                }
            }
        }

        /// <summary>
        /// Выбранный документ
        /// </summary>
        public DocData SelectedDocument
        {
            get
            {
                // Returns null when no row is focused or the focused row is not a DocData.
                return GTDListGrid.GetFocusedRow() as DocData;
            }

        }
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DocData row = GTDListGrid.GetFocusedRow() as DocData;

            if (row != null)
            {

                string UserName;
                string PCName;

                // The lock check runs first. A document held by another user is refused before
                // ownership is checked or confirmation is asked.
                if (!DocLocker.Delete(SelectedDocument.ID, DocumentType.DocAct, out UserName, out PCName))
                {
                    MessageBox.Show(String.Format("Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, PCName), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }


                // Only the author may delete; the row's UserID is compared with the logged-in
                // AppData.UserID.
                if (row.UserID != AppData.UserID)
                {
                    MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                MessageBoxResult dr = MessageBox.Show(@"Удалить выбранный документ?", @"Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (dr == MessageBoxResult.OK)
                {
                    // The row is removed from the database first, then from the bound list, which
                    // drops it from the grid.
                    BrokerDataClasses.CashBlock.ActDoc.DeleteAct(row.ID);
                    DocList.Remove(row);
                }
            }
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument != null)
            {
                string UserName;
                string PCName;
                // Opening goes ahead only if DocLocker grants the document. On failure, the out
                // parameters name the user and computer that hold it.
                if (DocLocker.Open(SelectedDocument.ID, DocumentType.CashBlock, out UserName, out PCName))
                {
                    CommonLib.Services.Metrics.Inc("cash_register_open_unsaved");

                    // Marks the result as a plain open, so a caller that checks IsCreateCopy does
                    // not treat it as a copy.
                    IsCreateCopy = false;

                    // Setting DialogResult closes the modal window and returns true to the caller.
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show(String.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, PCName), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                MessageBox.Show(this, "Выберите документ, который хотите открыть!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

        }

        private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking behaves like the Open button; bOpen_Click does not use its sender or
            // event arguments.
            bOpen_Click(null,null);
        }

        private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        private void SetFilter()
        {
            if (rbCurrentUser.IsChecked == true)
            {
                // Shows only rows whose IsOwner property is true; an empty filter string shows
                // every row.
                GTDListGrid.FilterString = "IsOwner=true";
            }
            else
            {
                GTDListGrid.FilterString = "";
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// True after Create copy, false after Open; the caller reads it together with
        /// SelectedDocument.
        /// </summary>
        public bool IsCreateCopy { get; set; } //создавать копию

        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            // Returns with no message when nothing is selected, so the dialog stays open.
            if (SelectedDocument == null)
            {
                return;
            }

            CommonLib.Services.Metrics.Inc("cash_register_create_copy");

            // No lock is requested here, unlike Open, because the chosen document is only used as
            // a source for a copy.
            IsCreateCopy = true;

            DialogResult = true;
        }


    }
}
