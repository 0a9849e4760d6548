/*
 * Manages the documents stored in the ExpresDT table for the DataShowBase document list. It loads
 * documents, templates and recently opened documents into DocList, TemplateList and LastDocList,
 * and builds the DevExpress grid columns that show them. Opening, creating, copying and importing
 * are handed to the main window. DocLocker is checked before a document or template is opened and
 * before a template is deleted, so one held by another user is refused with a message naming that
 * user and computer. Deleting marks rows as deleted and then calls Refresh, and saving wraps the
 * stored XML properties into an .xd3 file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using DevExpress.Xpf.Grid;

using CommonLib;
using Core;
using BrokerDataClasses;
using BrokerDataClasses.ExpresDT;
using Sector.Core;
using System.Linq;
using System.Windows;

namespace Broker.ExpresDT
{
    public class ExpresDTInfo : DataShowBase
    {
        #region Привязка к MainForm
        /// <summary>
        /// Main window that does the real document work; every open, create, copy and import call
        /// is passed to it.
        /// </summary>
        private MainWindow fMainForm;
        #endregion

        #region Константы
        /// <summary>
        /// Document type number for this list: it becomes Id, selects this type's recent documents,
        /// and is the value a NULL doctypeid is treated as in FillDocDataList.
        /// </summary>
        private const int ExpresDTDocID = 3;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Sets the captions shown by the list UI and reads the version string from the database,
        /// so a usable MSSQLUtils.Connection must already exist when the constructor runs.
        /// </summary>
        public ExpresDTInfo(MainWindow AfMainForm)
        {
            fMainForm = AfMainForm;
            Caption = "ДТ для экспресс-грузов";
            CaptionNewDoc = "Новая";
            CaptionNewDoc2 = "";
            CaptionNewVEDGTD = "ДТ на основе файла ЭК или спецификации Sector ВЭД+";
            Version = GetVersion();
            Id = ExpresDTDocID;

        }

        #endregion

        #region Загрузка декларации из ВЭД+
        public override void NewDocFromVED()
        {
            // Reuses the main window's import handler, passing null for sender and event
            // arguments, so the import behaves as if it had been started from the main window
            // itself.
            fMainForm.bImportEL_ItemClick(null, null);
        }
        #endregion


        #region Функции с типами документов
        private string GetVersion()
        {
            // Placeholder returned when the version table has no row with id 1 or when that row's
            // VerName is NULL.
            string result = "-------";

            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    // Only the first row is read; the query filters on id=1, so at most one row is
                    // expected.
                    reader.Read();
                    if (reader["VerName"] != System.DBNull.Value)
                    {
                        result = (string)reader["VerName"];
                    }
                }

            }

            return result;
        }


        /// <summary>
        /// Soft delete: the row stays in ExpresDT and is only flagged, so FillDocDataList (which
        /// filters IsDeleted = 0) stops showing it, while the LastDocuments entry is removed
        /// outright.
        /// </summary>
        public override void Delete(Guid id)
        {
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
            command.Connection = AppData.Connection;
            command.CommandText = "update [ExpresDT] set [IsDeleted]=1, [DeleteDate] = @date where [ID]=@ID ";
            // Both statements go in one command text and run as a single batch in one
            // ExecuteNonQuery call.
            command.CommandText += "delete from [LastDocuments] where [id] =@id";

            command.Parameters.AddWithValue("@ID", id);
            // Only the date part of the current local time is stored, so every deletion made on
            // the same day gets the same DeleteDate.
            command.Parameters.AddWithValue("@date", DateTime.Now.Date);

            command.ExecuteNonQuery();
            Refresh();
        }
        public override void Delete(List<Guid> idList)
        {
            // An empty list returns early; otherwise the IN clause would be empty, "in ()", and
            // SQL Server would reject the statement.
            if (idList.Count == 0)
                return;
            // Each Guid is quoted and joined, so two ids become 'id1','id2' inside the IN lists of
            // both statements.
            String selectedIds = String.Join(",", idList.Select(a => "'" + a.ToString() + "'"));
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
            command.Connection = AppData.Connection;
            command.CommandText = "update [ExpresDT] set [IsDeleted]=1, [DeleteDate] = @date where [ID] in (" + selectedIds + ") ";
            command.CommandText += "delete from [LastDocuments] where [ID] in (" + selectedIds + ")";

            command.Parameters.AddWithValue("@date", DateTime.Now.Date);
            command.ExecuteNonQuery();
            // Reloads the lists so the rows that were just flagged disappear from the view.
            Refresh();
        }
        public override void NewDoc()
        {            
            fMainForm.NewExpresDT();
        }
        public override void OpenDoc(Guid AID)
        {
            // A document already open in the main window is only brought forward; returning here
            // also skips taking a second DocLocker lock.
            if (fMainForm.ExpresDTAlreadyOpened(AID))
            {
                fMainForm.OpenExpresDTMain();
                return;
            }
            string reserved_user, reservedcomputer;
            // The document is loaded only if the lock is granted. If it is refused, the out values
            // give the user and computer that hold it, and they are shown in the warning below.
            if (DocLocker.Open(AID, DocumentType.ExpresDT, out reserved_user, out reservedcomputer))
            {
                
                fMainForm.LoadExpresDT(AID);
                // Recorded only after a successful load, so a refused open leaves the last-opened
                // document unchanged.
                fMainForm.LastOpenedDocument = AID;

            }
            else
            {
                MessageBox.Show("Открываемый документ занят другим пользователем.\r\n" +
                        "Пользователь: " + reserved_user + "\r\n" +
                        "Имя компьютера: " + reservedcomputer, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);

            }


        }

        public override void OpenFrom()
        {
            {
                fMainForm.OpenExpresDT();
            }
        }

        public override void CreateCopy(Guid id)
        {
            // Counts one copy in the metrics service before the copy is made.
            Services.Metrics.Inc("ExpressDT_copy");
            fMainForm.CreateCopy(id);
            // The source id, not the id of the new copy, is recorded as the last opened document.
            fMainForm.LastOpenedDocument = id;
        }

        public override void FillInfoDataList()
        {
        }

        public override void FillLastDocDataList()
        {
            // Clears the list first so that repeated calls rebuild it instead of appending
            // duplicates.
            LastDocList.Clear();
            // Reloads the shared AppData recent-documents collection for this document type before
            // iterating it, so the list reflects the current table contents.
            AppData.LastDocumentsList.Load(ExpresDTDocID);
            foreach (LastDocuments l in AppData.LastDocumentsList)
            {
                LastDocData ld = new LastDocData();
                ld.Name = l.Name;
                // The LastDocuments Detail value is shown in the Date slot of the recent-document
                // entry.
                ld.Date = l.Detail;
                ld.ID = l.ID;
                LastDocList.Add(ld);
            }
        }

        public override void FillTemplateList()
        {

            // Templates are picked by DocTypeID = 1000 rather than by ExpresDTDocID. Unlike
            // FillDocDataList, this query does not filter on IsDeleted.
            TemplateList.Clear();
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("select ExpresDT.ID,ExpresDT.Comment,ExpresDT.CreateDate,ExpresDT.UserID,u.Name as [User],ExpresDT.NumID,ExpresDT.SenderName,ExpresDT.Poluchatel,ExpresDT.Nakladnaya_obshaya,ExpresDT.GoodsQuantity from ExpresDT left join users u on u.id=ExpresDT.UserID where DocTypeID = 1000 order by CreateDate Desc"
                , MSSQLUtils.Connection);
            using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Each nullable column is copied only when it is not DBNull, so NULL fields
                    // keep the DocData defaults instead of failing the cast.
                    DocData td = new DocData();
                    if (reader["Comment"] != System.DBNull.Value)
                    {
                        td.Comment = (string)reader["Comment"];
                    }
                    if (reader["CreateDate"] != System.DBNull.Value)
                    {
                        td.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    }
                    if (reader["User"] != System.DBNull.Value)
                    {
                        td.User = (string)reader["User"];
                    }
                    if (reader["UserID"] != System.DBNull.Value)
                    {
                        td.UserID = (Guid)reader["UserID"];
                    }
                    if (reader["NumID"] != System.DBNull.Value)
                    {
                        td.NumID = (string)reader["NumID"];
                    }
                    if (reader["SenderName"] != System.DBNull.Value)
                    {
                        // SenderName, Poluchatel and Nakladnaya_obshaya go into the generic
                        // Reserve1..Reserve3 slots, which the grid columns bind to under the
                        // sender, recipient and general waybill headers.
                        td.Reserve1 = (string)reader["SenderName"];
                    }
                    if (reader["Poluchatel"] != System.DBNull.Value)
                    {
                        td.Reserve2 = (string)reader["Poluchatel"];
                    }
                    if (reader["Nakladnaya_obshaya"] != System.DBNull.Value)
                    {
                        td.Reserve3 = (string)reader["Nakladnaya_obshaya"];
                    }
                    // ID is cast without a DBNull check, so a row with a NULL ID would throw here
                    // and stop loading the list.
                    td.ID = (Guid)reader["ID"];
                    TemplateList.Add(td);
                }
            }


        }
        public override void FillDocDataList()
        {
            DocList.Clear();
            // isnull(doctypeid,3)=3 counts rows with no document type as type 3, matching
            // ExpresDTDocID. IsDeleted = 0 hides soft-deleted rows. Newest rows come first.
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("select ExpresDT.ID, ExpresDT.Comment,ExpresDT.CreateDate,ExpresDT.UserID,u.Name as [User],ExpresDT.NumID,ExpresDT.SenderName,ExpresDT.Poluchatel,ExpresDT.Nakladnaya_obshaya from ExpresDT left join users u on u.id=ExpresDT.UserID where isnull(doctypeid,3)=3 and IsDeleted = 0 order by CreateDate Desc"
                , MSSQLUtils.Connection);
            using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocData d = new DocData();
                    if (reader["Comment"] != System.DBNull.Value)
                    {
                        d.Comment = (string)reader["Comment"];
                    }
                    if (reader["CreateDate"] != System.DBNull.Value)
                    {
                        d.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    }
                    if (reader["User"] != System.DBNull.Value)
                    {
                        d.User = (string)reader["User"];
                    }
                    if (reader["UserID"] != System.DBNull.Value)
                    {
                        d.UserID = (Guid)reader["UserID"];
                    }
                    if (reader["NumID"] != System.DBNull.Value)
                    {
                        d.NumID = (string)reader["NumID"];
                    }
                    if (reader["SenderName"] != System.DBNull.Value)
                    {
                        d.Reserve1 = (string)reader["SenderName"];
                    }
                    if (reader["Poluchatel"] != System.DBNull.Value)
                    {
                        d.Reserve2 = (string)reader["Poluchatel"];
                    }
                    if (reader["Nakladnaya_obshaya"] != System.DBNull.Value)
                    {
                        d.Reserve3 = (string)reader["Nakladnaya_obshaya"];
                    }
                    d.ID = (Guid)reader["ID"];
                    DocList.Add(d);
                }
            }

        }

        #endregion

        #region Создание документов и шаблонов
        public override void CreateFromTemplate(Guid id)
        {
            fMainForm.CreateFromTemplate(id);
        }

        /// <summary>
        /// Follows the same lock-then-load pattern as OpenDoc but loads the row as a template and
        /// does not update LastOpenedDocument.
        /// </summary>
        public override void EditTemplate(Guid id)
        {
            if (fMainForm.ExpresDTAlreadyOpened(id))
            {
                fMainForm.OpenExpresDTMain();
                return;
            }
            string reserved_user, reservedcomputer;
            if (DocLocker.Open(id, DocumentType.ExpresDT, out reserved_user, out reservedcomputer))
            {
                fMainForm.LoadTemplate(id);
            }
            else
            {
                MessageBox.Show("Открываемый документ занят другим пользователем.\r\n" +
                        "Пользователь: " + reserved_user + "\r\n" +
                        "Имя компьютера: " + reservedcomputer, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);

            }


        }

        public override void DeleteTemplate(Guid id)
        {
            string reserved_user, reservedcomputer;
            // The lock is checked before the user is asked to confirm, so a template held by
            // someone else is refused without showing the confirmation prompt.
            if (!DocLocker.Delete(id, DocumentType.ExpresDT, out reserved_user, out reservedcomputer))
            {
                MessageBox.Show("Удаление невозможно. Документ занят другим пользователем.\r\n" +
                        "Пользователь: " + reserved_user + "\r\n" +
                        "Имя компьютера: " + reservedcomputer, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            MessageBoxResult dialog_result = MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (dialog_result == MessageBoxResult.OK)
            {
                // The row is deleted from the database, unlike the soft delete in Delete. Only the
                // in-memory TemplateList is updated afterwards; Refresh is not called.
                BrokerDataClasses.ExpresDT.ExpresDT.DeleteExpresDTFromDB(id);
                // The loop stops after the first entry with a matching ID, so at most one entry is
                // removed from TemplateList.
                for (int i = 0; i < TemplateList.Count; i++)
                    if (TemplateList[i].ID.Equals(id))
                    {
                        TemplateList.RemoveAt(i);
                        break;
                    }
            }
        }


        public virtual void SetupDocumentsCatalogGridColumns(GridControl grid)
        {
            grid.Columns.Clear();
            // Passes true so that the document catalog also shows the user who created each
            // document.
            CreateGridColumns(grid, true);
           
        }

        protected void CreateGridColumns(GridControl grid, bool createUserColumn)
        {
            // Clearing first lets the method be called again on the same grid without duplicating
            // columns.
            grid.Columns.Clear();

            GridColumn column = new GridColumn();
            // Each FieldName must match a DocData property filled in FillDocDataList or
            // FillTemplateList; a name that does not match leaves its column empty.
            column.FieldName = "NumID";
            column.Header = "Номер";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "CreateDate";
            column.Header = "Дата создания";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve1";
            column.Header = "Отправитель";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve2";
            column.Header = "Получатель";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve3";
            column.Header = "Общая накладная";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Comment";
            column.Header = "Комментарий";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            // Callers can leave out the user column by passing false.
            if (createUserColumn)
            {
                column = new GridColumn();
                column.FieldName = "User";
                column.Header = "Пользователь";
                column.AutoFilterCondition = AutoFilterCondition.Contains;
                grid.Columns.Add(column);
            }
        }

        public virtual void CreateGridTemplateColumns(GridControl grid)
        {
            // Builds the template grid columns. Comment and User get no AutoFilterCondition, so
            // they keep the grid's default filter behaviour.
            grid.Columns.Clear();

            GridColumn column = new GridColumn();
            column.FieldName = "CreateDate";
            column.Header = "Дата создания";
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "CreateDate";
            column.Header = "Дата создания";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve1";
            column.Header = "Отправитель";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve2";
            column.Header = "Получатель";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Reserve3";
            column.Header = "Общая накладная";
            column.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "Comment";
            column.Header = "Комментарий";
            grid.Columns.Add(column);

            column = new GridColumn();
            column.FieldName = "User";
            column.Header = "Пользователь";
            grid.Columns.Add(column);
        }
        #endregion


        public override void SaveToFile(Guid id,string file)
        {
            // The file name passed in is only the suggestion shown in the dialog; the file is
            // written to whatever path the user confirms.
            Microsoft.Win32.SaveFileDialog d = new Microsoft.Win32.SaveFileDialog();
            d.Filter = "*.xd3|*.xd3";
            d.FileName = file;
            bool? opre = d.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true (OK) continues; Cancel
            // or closing the dialog writes nothing.
            if (opre == true)
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                command.Connection = AppData.Connection;
                command.CommandText =
                        "select [XmlProperties] from ExpresDT where [ID] = @ID";
                command.Parameters.AddWithValue("ID", id);
                // The "as string" cast yields null when no row matches or XmlProperties is NULL,
                // and string.Format then inserts an empty string in its place.
                String ExpresDTfile = command.ExecuteScalar() as string;

                // The stored XML is inserted unchanged between the Root tags, with the fixed
                // DocumentType, Version and FileType values as attributes. Today's date is written
                // as two-digit day, two-digit month and four-digit year, separated by dots, in
                // FormatInfo.DateTimeFormat.
                string newfile = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                    ExpresDTfile, 11, DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat),
                    1, 2);

                // The chosen path and the wrapped text are passed to FileUtils.WriteXD3, which
                // writes the .xd3 file.
                FileUtils.WriteXD3(d.FileName, newfile);
            }
        }
    }
}
