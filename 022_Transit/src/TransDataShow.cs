/*
 * Feeds the shared document browser from DataShowBase with transit declarations. It reads rows of
 * the GTD table into DocList, TemplateList and LastDocList. Delete calls mark rows in the database
 * and then call Refresh. Opening, creating and copying documents is handed to the main window
 * passed to the constructor. The constructor already queries the database, so
 * MSSQLUtils.Connection must be open before this object is built; App.StartApp connects before it
 * creates MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BrokerDataClasses;
using Core;
using Microsoft.Win32;
using Sector.Core;

namespace Transit
{
    class TransDataShow : DataShowBase
    {
        /// <summary>
        /// Main window that carries out every open, create, copy and template action; this class
        /// only chooses which of its methods to call.
        /// </summary>
        MainWindow fMainForm;

        public TransDataShow(MainWindow AfMainForm)
            : base()
        {
            fMainForm = AfMainForm;
            Caption = "Транзитная декларация";
            CaptionNewDoc = "Создать Транзитную декларацию";

            // The version label comes from the version row with id 1. If that row is missing, or
            // its VerName is NULL, the label is the placeholder "-------".
            SqlCommand cmd = new SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (SqlDataReader sdr = cmd.ExecuteReader())
                if (sdr.HasRows)
                {
                    sdr.Read();
                    if (sdr["VerName"] == System.DBNull.Value) Version = "-------";
                    else Version = (string)sdr["VerName"];                    
                }
                else Version = "-------";
            // Id is fixed at 1, the same value passed to AppData.LastDocumentsList.Load in
            // FillLastDocDataList.
            Id = 1;
        }

        public override void Delete(Guid id)
        {
            // A soft delete: the GTD row stays but gets IsDeleted = 1 and today's date.
            // FillDocDataList skips it from then on because it filters on IsDeleted = 0.
            SqlCommand cmd = new SqlCommand
                             {
                                 Connection = AppData.Connection,
                                 CommandText =
                                     "update [GTD] set [IsDeleted]=1, [DeleteDate] = @date where [ID]=@ID " 
                             };
            // The same batch also removes the document from the recent-documents table, so both
            // statements run in one ExecuteNonQuery and share the id parameter.
            cmd.CommandText += "delete from [LastDocuments] where [id] =@id";

            cmd.Parameters.AddWithValue("@ID", id);
            cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
            cmd.ExecuteNonQuery();
            Refresh();
        }

        public override void Delete(List<Guid> idList)
        {
            // An empty list returns before any SQL is built, so no "in ()" clause is ever sent.
            if (0 == idList.Count) return;

            // Each Guid is quoted and joined with commas. For example, two ids give 'a','b', and
            // both statements reuse that list inside "in (...)".
            string ids = string.Join(",", idList.Select(a => "'" + a.ToString() + "'"));

            SqlCommand cmd = new SqlCommand
                             {
                                 Connection = AppData.Connection,
                                 CommandText =
                                     "update [GTD] set [IsDeleted]=1, [DeleteDate] = @date where [ID] in (" + ids + ") "
                             };
            cmd.CommandText += "delete from [LastDocuments] where [ID] in (" + ids + ")";
            // Only the date is a parameter here; the ids are already written into the command
            // text.
            cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
            cmd.ExecuteNonQuery();
            Refresh();
        }

        public override void NewDoc()
        {
            // NewDoc, OpenFrom, CreateFromTemplate and EditTemplate do no work of their own and
            // pass straight to the matching method on the main window.
            fMainForm.CreateTransit();
        }

        public override void OpenFrom()
        {
            fMainForm.OpenTD();
        }

        public override void OpenDoc(Guid AID)
        {
            fMainForm.LoadTD(AID);
            // Remembers the opened id on the main window after LoadTD has run.
            fMainForm.LastOpenedDocument = AID;
        }

        /// <summary>
        /// No info entries are produced for this document type.
        /// </summary>
        public override void FillInfoDataList()
        {          
        }
        
        public override void FillLastDocDataList()
        {
            LastDocList.Clear();
            LastDocList.Clear();
            // Loads recent documents for type 1 and copies each one's Name, Detail (as Date) and
            // ID into a LastDocData entry.
            AppData.LastDocumentsList.Load(1);
            foreach (LastDocuments doc in AppData.LastDocumentsList)
            {
                LastDocData td = new LastDocData();
                td.Name = doc.Name;
                td.Date = doc.Detail;
                td.ID = doc.ID;
                LastDocList.Add(td);
            }
        }
        
        public override void FillDocDataList()
        {
            DocList.Clear();
            // Lists live transit declarations (DocTypeID 1, not soft-deleted), newest CreateDate
            // first. The user name comes from a left join, so a row with no matching user is still
            // listed, with a NULL User.
            SqlCommand cmd =
                new SqlCommand(
                    "select gtd.ID,gtd.ExecutionDate,gtd.NumID,gtd.Comment,CreateDate,Direction,[Proc],forwarder,consignee,CountGoody,GTDDate,KeyNum,Num,DopInfo,UserID,u.Name as [User], Resolution, MovementFeature from gtd left join users u on u.id=gtd.UserID where DocTypeID = 1 and IsDeleted = 0 order by CreateDate Desc",
                    MSSQLUtils.Connection);

            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                while (dr.Read())
                {
                    DocData td = new DocData();
                    // Every nullable column is copied only when it is not DBNull; otherwise the
                    // DocData property keeps its initial value.
                    if (dr["Comment"] != DBNull.Value) td.Comment = (string) dr["Comment"];
                    if (dr["NumID"] != DBNull.Value) td.NumID = (string) dr["NumID"];
                    if (dr["CreateDate"] != DBNull.Value) td.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    if (dr["Direction"] != DBNull.Value) td.Direction = (string) dr["Direction"];
                    if (dr["Proc"] != DBNull.Value) td.Proc = (string) dr["Proc"];
                    if (dr["forwarder"] != DBNull.Value) td.forwarder = (string) dr["forwarder"];
                    if (dr["consignee"] != DBNull.Value) td.consignee = (string) dr["consignee"];
                    if (dr["CountGoody"] != DBNull.Value) td.CountGoody = Convert.ToInt32(dr["CountGoody"]);
                    // The GTDDate property is filled from the ExecutionDate column. The selected
                    // GTDDate column is not read.
                    if (dr["ExecutionDate"] != DBNull.Value) td.GTDDate = Convert.ToDateTime(dr["ExecutionDate"]);
                    if (dr["KeyNum"] != DBNull.Value) td.KeyNum = (string) dr["KeyNum"];
                    if (dr["Num"] != DBNull.Value) td.Num = (string) dr["Num"];
                    if (dr["User"] != DBNull.Value) td.User = (string) dr["User"];
                    if (dr["DopInfo"] != DBNull.Value) td.DopInfo = (string) dr["DopInfo"];
                    if (dr["UserID"] != DBNull.Value) td.UserID = (Guid) dr["UserID"];
                    if (dr["Resolution"] != DBNull.Value) 
                        td.TransitResolution = (TransitResolution)dr["Resolution"];
                    if (dr["MovementFeature"] != DBNull.Value)
                        td.TransitMovementFeature = (string)dr["MovementFeature"];

                    // ID is read without a DBNull check, because it is the key of the row.
                    td.ID = (Guid) dr["ID"];
                    DocList.Add(td);
                }
            }
        }
        
        public override void FillTemplateList()
        {
            TemplateList.Clear();
            // Same columns and mapping as FillDocDataList, but for DocTypeID 1001 and without the
            // IsDeleted filter, so rows with IsDeleted = 1 are listed as well.
            SqlCommand cmd =
                new SqlCommand(
                    "select gtd.ID,gtd.ExecutionDate,gtd.NumID,gtd.Comment,CreateDate,Direction,[Proc],forwarder,consignee,CountGoody,GTDDate,KeyNum,Num,DopInfo,UserID,u.Name as [User], Resolution, MovementFeature from gtd left join users u on u.id=gtd.UserID where DocTypeID = 1001 order by CreateDate Desc", 
                    MSSQLUtils.Connection);
            
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                while (dr.Read())
                {
                    DocData td = new DocData();
                    if (dr["Comment"] != DBNull.Value) td.Comment = (string) dr["Comment"];
                    if (dr["NumID"] != DBNull.Value) td.NumID = (string) dr["NumID"];
                    if (dr["CreateDate"] != DBNull.Value) td.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    if (dr["NumID"] != DBNull.Value) td.NumID = (string) dr["NumID"];
                    if (dr["Direction"] != DBNull.Value) td.Direction = (string) dr["Direction"];
                    if (dr["Proc"] != DBNull.Value) td.Proc = (string) dr["Proc"];
                    if (dr["forwarder"] != DBNull.Value) td.forwarder = (string) dr["forwarder"];
                    if (dr["consignee"] != DBNull.Value) td.consignee = (string) dr["consignee"];
                    if (dr["CountGoody"] != DBNull.Value) td.CountGoody = Convert.ToInt32(dr["CountGoody"]);
                    if (dr["ExecutionDate"] != DBNull.Value) td.GTDDate = Convert.ToDateTime(dr["ExecutionDate"]);
                    if (dr["KeyNum"] != DBNull.Value) td.KeyNum = (string) dr["KeyNum"];
                    if (dr["Num"] != DBNull.Value) td.Num = (string) dr["Num"];
                    if (dr["User"] != DBNull.Value) td.User = (string) dr["User"];
                    if (dr["DopInfo"] != DBNull.Value) td.DopInfo = (string) dr["DopInfo"];
                    if (dr["UserID"] != DBNull.Value) td.UserID = (Guid) dr["UserID"];

                     if (dr["Resolution"] != DBNull.Value) 
                        td.TransitResolution = (TransitResolution)dr["Resolution"];
                    if (dr["MovementFeature"] != DBNull.Value)
                        td.TransitMovementFeature = (string)dr["MovementFeature"];

                    td.ID = (Guid) dr["ID"];
                    TemplateList.Add(td);
                }
            }
        }

        public override void CreateFromTemplate(Guid id)
        {
            fMainForm.CreateFromTemplate(id);
        }
        
        public override void EditTemplate(Guid id)
        {
            fMainForm.LoadTemplate(id);
        }

        public override void DeleteTemplate(Guid id)
        {
            // Nothing happens unless the user presses OK.
            if (System.Windows.MessageBox.Show("Удалить выбранный документ?", "Внимание!", 
                    System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                // The row is removed through GTD.DeleteGTD. Then only the first TemplateList entry
                // with that id is dropped in place, and Refresh is not called.
                GTD.DeleteGTD(id);
                for (int i = 0; i < TemplateList.Count; i++)
                {
                    if (TemplateList[i].ID.Equals(id))
                    {
                        TemplateList.RemoveAt(i);
                        return;
                    }
                }
            }
        }
        
        public override void CreateCopy(Guid id)
        {
            fMainForm.CreateCopy(id);
            // The id recorded is that of the source document that was copied.
            fMainForm.LastOpenedDocument = id;
        }

        public override void SaveToFile(Guid id, string file)
        {
            // The dialog is prefilled with the suggested name and limited to the .xt3 extension.
            // If the dialog is cancelled, nothing is read or written.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.xt3|*.xt3";
            saveFileDialog.FileName = file;
            if (saveFileDialog.ShowDialog() == true)
            {
                SqlCommand cmd = new SqlCommand
                                 {
                                     Connection = AppData.Connection,
                                     CommandText = "select [XmlProperties] from GTD where [ID] = @ID"
                                 };
                cmd.Parameters.AddWithValue("ID", id);                
                // With "as string", a NULL column comes back as null, and string.Format then
                // inserts nothing between the Root tags.
                string value = cmd.ExecuteScalar() as string;

                // The stored XML is wrapped in a Root element. Its Date attribute is today's date
                // as day.month.four-digit-year, formatted with FormatInfo.DateTimeFormat, and the
                // other attributes are the fixed values shown.
                string text = string.Format(
"<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>", value, "5", DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat), "1", "2");

                // Writes the wrapped text as UTF-8, replacing any existing file of that name.
                System.IO.File.WriteAllText(saveFileDialog.FileName, text, System.Text.Encoding.UTF8);
            }
        }
    }    
}
