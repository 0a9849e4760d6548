/*
 * Shows saved transport declarations in a DevExpress grid so the user can pick one to open or
 * delete one. The constructor binds the grid to DocList, fills that list from the database, and
 * applies the owner filter from the radio buttons. Open and double-click only set DialogResult to
 * true, and only when a row is focused. Delete checks the document lock first, then ownership,
 * then asks the user, and removes the row from both the database and DocList. Focus changes and
 * mouse clicks enable the Open and Delete buttons while a row is focused and disable them while
 * none is.
 */
using BrokerDataClasses;
using BrokerDataClasses.TDTransport;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TransportDecl
{
    /// <summary>
    /// Логика взаимодействия для OpenTDDocWindow.xaml
    /// </summary>
    public partial class OpenTDDocWindow : Window
    {
        /// <summary>
        /// Grid rows. The grid is bound to this list, so Add, Remove and Clear here show up in the
        /// grid without a reload.
        /// </summary>
        public BindingList<DocData> DocList;
        public OpenTDDocWindow()
        {
            InitializeComponent();
            DocList = new BindingList<DocData>();
            GTDListGrid.ItemsSource = DocList;
            // fill document
            this.FillDocDataList();
            // The owner filter is driven only by the radio buttons. Hiding the filter panel keeps
            // the filter expression out of the user's view.
            view.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            SetFilter();
        }

        /// <summary>
        /// Rebuilds DocList from every TDTransport row, newest CreateDate first, with the creating
        /// user's name joined from users. The left join keeps rows that have no matching user, and
        /// for those User stays unset. Each nullable column is copied only when it is not DBNull,
        /// so missing values keep the DocData defaults.
        /// </summary>
        private void FillDocDataList()
        {
            this.DocList.Clear();
            SqlCommand command = new SqlCommand("select TDTransport.ID,G4FullName,IsImport, TDTransport.Date,TDTransport.Comment,TDTransport.UserID,u.Name as [User] from TDTransport left join users u on u.id=TDTransport.UserID order by CreateDate Desc", MSSQLUtils.Connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocData newItem = new DocData();
                    if (reader["Date"] != DBNull.Value)
                        newItem.CreateDate = Convert.ToDateTime(reader["Date"]);
                    if (reader["User"] != DBNull.Value)
                        newItem.User = (string)reader["User"];
                    if (reader["Comment"] != DBNull.Value)
                        newItem.Comment = (string)reader["Comment"];
                    if (reader["UserID"] != DBNull.Value)
                        newItem.UserID = (Guid)reader["UserID"];
                    if (reader["G4FullName"] != DBNull.Value)
                        newItem.forwarder = (string)reader["G4FullName"];       
                    // An IsImport of true gives "ИМ" and false gives "ЭК". A NULL leaves Direction
                    // unset.
                    if (reader["IsImport"] != DBNull.Value)
                        newItem.Direction = (bool)reader["IsImport"] == true ? "ИМ" : "ЭК";
                    // ID is cast without a DBNull check, so a row with a NULL ID makes the cast
                    // throw and stops the load.
                    newItem.ID = (Guid)reader["ID"];
                    this.DocList.Add(newItem);
                }
            }
        }

        /// <summary>
        /// The focused grid row, or null when no row is focused or the row is not a DocData.
        /// </summary>
        public DocData SelectedDocument
        {
            get
            {
                return this.GTDListGrid.GetFocusedRow() as DocData;
            }
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DocData data = this.GTDListGrid.GetFocusedRow() as DocData;
            if (data != null)
            {
                string UserName;
                string MachineName;
                // The lock check comes before the owner check and the confirmation. If it fails,
                // the out parameters name the user and computer that hold the document.
                if (!DocLocker.Delete(this.SelectedDocument.ID, DocumentType.TDTransport, out UserName, out MachineName))
                {
                    MessageBox.Show(string.Format("Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, MachineName), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // Only the user who created a declaration may delete it. A row whose UserID
                    // was NULL in the database keeps the DocData default and is refused unless
                    // that default equals AppData.UserID.
                    if (!data.UserID.Equals(AppData.UserID))
                    {
                        MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    if (MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // The database row is deleted first, and the grid row is removed only
                        // after that call returns.
                        TDTransportMain.DeleteTDTransprot(data.ID);
                        this.DocList.Remove(data);
                    }
                }
            }
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedDocument != null)
            {
                this.DialogResult = true;
            }
            else
                MessageBox.Show(this, "Выберите документ, который хотите открыть!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // bOpen_Click does not use its arguments, so passing nulls is enough.
            bOpen_Click(null, null);
        }

        private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        /// <summary>
        /// With "current user" checked, the grid shows only rows whose IsOwner is true. Otherwise
        /// an empty filter string shows every row. IsChecked is a nullable bool, so the == true
        /// comparison treats null as unchecked.
        /// </summary>
        private void SetFilter()
        {
            if (this.rbCurrentUser.IsChecked == true)
                this.GTDListGrid.FilterString = "IsOwner=true";
            else
                this.GTDListGrid.FilterString = "";
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// FocusedRowChanged handler. The event args are never read, which is why mousedown_click
        /// can pass null.
        /// </summary>
        private void FCC(object sender, FocusedRowChangedEventArgs e)
        {
            if (this.GTDListGrid.GetFocusedRow() != null)
            {
                this.Showbtn();
            }
            else
                this.Hidebtn();
        }
        private void Hidebtn() 
        {
            // The buttons can still be null if this runs while the XAML is loading, before the
            // named fields are assigned.
            if (this.bDelete != null)
                this.bDelete.IsEnabled = false;
            if (this.bOpen != null)
                this.bOpen.IsEnabled = false;

        }
        private void Showbtn() 
        {
            if (this.bDelete != null)
                this.bDelete.IsEnabled = true;
            if (this.bOpen != null)
                this.bOpen.IsEnabled = true;

        }
        /// <summary>
        /// Rechecks the focused row on a mouse press, so the button state matches the grid even
        /// when the focused row did not change.
        /// </summary>
        private void mousedown_click(object sender, MouseButtonEventArgs e)
        {
            FCC(sender, null);
        }
    }
}
