/*
 * Dialog that lists saved statement documents and lets the user pick one to open, delete to trash
 * or copy. The constructor binds the grid to DocList, fills it with one query and applies the
 * owner filter chosen by the radio buttons. Opening and deleting first go through DocLocker, and
 * when it refuses, the user and computer it reports are shown. The dialog closes with DialogResult
 * true, and the caller can then read SelectedDocument and IsCreateCopy.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using Sector.Core;

#endregion

namespace Broker.Statement
{
    /// <summary>
    /// Class to open docs
    /// </summary>
    public partial class OpenStatementDocWindow
    {
        /// <summary>
        /// ID of the document the caller already has open; picking it again closes the dialog
        /// without asking DocLocker for a lock.
        /// </summary>
        private readonly Guid openedDocID;

        /// <summary>
        /// Doc List to open
        /// </summary>
        public BindingList<DocData> DocList;

        public OpenStatementDocWindow(Guid openedDocID)
        {
            InitializeComponent();
            this.openedDocID = openedDocID;
            DocList = new BindingList<DocData>();
            // The grid is bound before filling, so the rows that FillDocDataList adds reach it
            // through the BindingList change notifications.
            GTDListGrid.ItemsSource = DocList;
            FillDocDataList();
            view.ShowFilterPanelMode = DevExpress.Xpf.Grid.ShowFilterPanelMode.Never;
            SetFilter();
        }

        /// <summary>
        /// Reloads DocList with every statement where DocType is 0 and IsDeleted is 0, newest
        /// CreateDate first. The left join keeps documents whose UserID has no users row, and their
        /// User stays unset. ID is cast without a DBNull check, so that column must not be null;
        /// each other field is left at its default when null.
        /// </summary>
        private void FillDocDataList()
        {
            DocList.Clear();
            var command = new SqlCommand(
                @"select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, 
  sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User], sd.DocumentType from StatementDocs sd 
    left join users u on u.id=sd.UserID where DocType = 0 and IsDeleted = 0 order by CreateDate Desc",
                MSSQLUtils.Connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocData el = new DocData();
                    el.ID = (Guid)reader["ID"];
                    if (reader["CreateDate"] != DBNull.Value)
                        el.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    if (reader["Number"] != DBNull.Value)
                        el.Num = (string)reader["Number"];
                    if (reader["Proc"] != DBNull.Value)
                        el.Proc = (string)reader["Proc"];
                    if (reader["Sender"] != DBNull.Value)
                        el.forwarder = (string)reader["Sender"];
                    if (reader["Receiver"] != DBNull.Value)
                        el.consignee = (string)reader["Receiver"];
                    if (reader["CountGoods"] != DBNull.Value)
                        el.CountGoody = Convert.ToInt32(reader["CountGoods"]);
                    if (reader["Comment"] != DBNull.Value)
                        el.Comment = (string)reader["Comment"];
                    if (reader["User"] != DBNull.Value)
                        el.User = (string)reader["User"];
                    if (reader["UserID"] != DBNull.Value)
                        el.UserID = (Guid)reader["UserID"];
                    if (reader["DocumentType"] != DBNull.Value)
                        el.StatementDocumentType = (StatementDocType)reader["DocumentType"];
                    DocList.Add(el);
                }
            }
        }

        /// <summary>
        /// Reads the grid's focused row on each call, so it is null when nothing is focused or the
        /// row is not a DocData.
        /// </summary>
        public DocData SelectedDocument
        {
            get { return GTDListGrid.GetFocusedRow() as DocData; }
        }

        /// <summary>
        /// The checks run in order: the DocLocker.Delete call, then ownership by the current user,
        /// then confirmation. Only after OK is the document sent to trash and removed from DocList,
        /// without a reload.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DocData doc = GTDListGrid.GetFocusedRow() as DocData;
            if (doc != null)
            {
                string userName;
                string compName;
                if (DocLocker.Delete(SelectedDocument.ID, DocumentType.Statement, out userName, out compName) == false)
                {
                    MessageBox.Show(
                        $"Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {userName}\r\nИмя компьютера: {compName}",
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Only the creator may delete, but this check comes after DocLocker.Delete, so
                // that call has already been made when the user is refused here.
                if (doc.UserID.Equals(AppData.UserID) == false)
                {
                    MessageBox.Show("Невозможно удалить документ созданный другим пользователем!", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                MessageBoxResult result = MessageBox.Show("Удалить выбранный документ?",
                    "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    BrokerDataClasses.Statement.StatementDoc.DeleteToTrash(doc.ID);
                    DocList.Remove(doc);
                }
            }
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument != null)
            {
                // Picking the document that is already open closes the dialog at once: no lock is
                // requested and IsCreateCopy keeps its current value.
                if (SelectedDocument.ID == openedDocID)
                {
                    this.DialogResult = true;
                    return;
                }

                string userName;
                string compName;
                if (DocLocker.Open(SelectedDocument.ID, DocumentType.Statement, out userName, out compName))
                {
                    // Reset so that an ordinary open is not read as a copy by the caller.
                    this.IsCreateCopy = false;
                    this.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(
                        $"Открываемый документ занят другим пользователем.\r\nПользователь: {userName}\r\nИмя компьютера: {compName}",
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                MessageBox.Show(this, "Выберите документ, который хотите открыть!", "Внимание!", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        private void GTDListGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double-click reuses the Open button logic; both arguments are null because
            // bOpen_Click never reads them.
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
        /// When rbCurrentUser is checked, the grid keeps only rows whose IsOwner is true; an empty
        /// FilterString removes the filter.
        /// </summary>
        private void SetFilter()
        {
            if (rbCurrentUser.IsChecked == true)
            {
                GTDListGrid.FilterString = "IsOwner=true";
            }
            else
            {
                GTDListGrid.FilterString = "";
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Set to true by the copy button and to false by a successful locked open; the caller
        /// reads it together with SelectedDocument.
        /// </summary>
        public bool IsCreateCopy { get; set; }

        /// <summary>
        /// Создание копии заявления
        /// </summary>
        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            // Closes with DialogResult true without any lock or selection check, so
            // SelectedDocument may be null when a copy is requested.
            CommonLib.Services.Metrics.Inc("Zayavlenie_copy");

            IsCreateCopy = true;
            this.DialogResult = true;
        }
    }
}
