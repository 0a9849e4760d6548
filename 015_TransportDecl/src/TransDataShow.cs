/*
 * Adapts transport declarations to the DataShowBase document browser. The constructor sets the
 * captions, reads the program version name from the version table, and sets Id to 10. New, open,
 * copy and open-from-file requests go to MainWindow. Deletes run through TDTransportMain and then
 * call Refresh. Two methods fill the lists from the database: DocList with every declaration not
 * marked deleted, and LastDocList from AppData's recent-document list. SaveToFile exports one
 * declaration's stored XML as an .xd3 file.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.TDTransport;
using Microsoft.Win32;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;

namespace TransportDecl
{
    class TransDataShow : BrokerDataClasses.DataShowBase
    {
        /// <summary>
        /// The main window that opens, creates and loads declarations for this browser. It is set
        /// once in the constructor.
        /// </summary>
        MainWindow fMainForm;
        public TransDataShow(MainWindow AfMainForm)
        {
            this.fMainForm = AfMainForm;
            this.Caption = "Декларация на транспортные средства";
            this.CaptionNewDoc = "Новая";
            this.CaptionNewDoc2 = "";
            // Only the row with id 1 is read. If that row or its VerName is missing, the version
            // becomes "-------".
            SqlCommand command = new SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    reader.Read();
                    if (reader["VerName"] != DBNull.Value)
                        this.Version = (string)reader["VerName"];
                    else
                        this.Version = "-------";
                }
                else
                    this.Version = "-------";
            }
            // A fixed identifier for this document kind within DataShowBase.
            this.Id = 10;
        }

        public override void Delete(Guid id)
        {
            TDTransportMain.DeleteTDTransprot(id);
            // Refresh runs after the delete so the browser stops listing the removed declaration.
            this.Refresh();
        }

        public override void Delete(List<Guid> idList)
        {
            TDTransportMain.Delete(idList);
            this.Refresh();
        }


        public override void NewDoc()
        {
            this.fMainForm.NewTransportDecl();
        }
        public override void NewDoc2()
        {

        }

        public override void OpenDoc(Guid AID)
        {
            this.fMainForm.LoadTransportDecl(AID);
        }

        /// <summary>
        /// Loads the source declaration into the main form, then sets fData.ID to Guid.Empty so the
        /// form's data no longer carries the source ID. The header is updated last so it reflects
        /// the cleared ID.
        /// </summary>
        public override void CreateCopy(Guid id)
        {
            this.fMainForm.LoadTransportDecl(id);
            this.fMainForm.fData.ID = Guid.Empty;
            this.fMainForm.UpdateHeader();
        }

        public override void OpenFrom()
        {
            this.fMainForm.OpenTransportDecl();
        }

        public override void FillInfoDataList()
        {

        }

        public override void FillLastDocDataList()
        {
            this.LastDocList.Clear();
            // Asks for at most 10 entries. Each entry's Detail text becomes LastDocData.Date.
            AppData.LastDocumentsList.Load(10);
            foreach (LastDocuments item in AppData.LastDocumentsList)
            {
                LastDocData newItem = new LastDocData();
                newItem.Name = item.Name;
                newItem.Date = item.Detail;
                newItem.ID = item.ID;
                this.LastDocList.Add(newItem);
            }
        }

        /// <summary>
        /// Lists declarations with IsDeleted = 0, newest CreateDate first. Here Date fills GTDDate,
        /// and CreateDate is read separately.
        /// </summary>
        public override void FillDocDataList()
        {
            this.DocList.Clear();
            SqlCommand command = new SqlCommand("select TDTransport.ID,IsImport,CustomsCode,RegTransportModeCode,GTDNumber,G4FullName,TDTransport.CreateDate,TDTransport.Date,TDTransport.Comment,TDTransport.UserID,u.Name as [User] from TDTransport left join users u on u.id=TDTransport.UserID where IsDeleted = 0 order by CreateDate Desc", MSSQLUtils.Connection);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocData newItem = new DocData();
                    if (reader["Date"] != DBNull.Value)
                        newItem.GTDDate = Convert.ToDateTime(reader["Date"]);
                    string CustomsCode = "";
                    string TransportTypeCode = "";
                    string DocNum = "";
                    if (reader["CustomsCode"] != DBNull.Value)
                        CustomsCode = (string)reader["CustomsCode"];
                    if (reader["RegTransportModeCode"] != DBNull.Value)
                        TransportTypeCode = (string)reader["RegTransportModeCode"];
                    if (reader["GTDNumber"] != DBNull.Value)
                        DocNum = (string)reader["GTDNumber"];
                    // The registration number is built as "customs/ddMMyy/mode number". For
                    // example, customs code A, transport mode B and number C give "A/" + six date
                    // digits + "/B C". Missing parts are empty strings, so a row with none of them
                    // still gives "//" plus the formatted GTDDate.
                    newItem.NumID = string.Format("{0}/{1}/{2} {3}", CustomsCode, newItem.GTDDate.ToString("ddMMyy"), TransportTypeCode, DocNum);
                    if (reader["CreateDate"] != DBNull.Value)
                        newItem.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    if (reader["User"] != DBNull.Value)
                        newItem.User = (string)reader["User"];
                    if (reader["Comment"] != DBNull.Value)
                        newItem.Comment = (string)reader["Comment"];
                    if (reader["UserID"] != DBNull.Value)
                        newItem.UserID = (Guid)reader["UserID"];
                    if (reader["G4FullName"] != DBNull.Value)
                        newItem.forwarder = (string)reader["G4FullName"];
                    if (reader["IsImport"] != DBNull.Value)
                        newItem.Direction = (bool)reader["IsImport"] == true ? "ИМ" : "ЭК";
                    newItem.ID = (Guid)reader["ID"];
                    this.DocList.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Nothing is written if the user cancels the dialog. The suggested name comes from the
        /// file parameter.
        /// </summary>
        public override void SaveToFile(Guid id, string file)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.xd3|*.xd3";
            saveFileDialog.FileName = file;
            if (saveFileDialog.ShowDialog() == true)
            {
                SqlCommand cmd = new SqlCommand()
                {
                    Connection = AppData.Connection,
                    CommandText = "select [XmlProperties] from TDTransport where [ID] = @ID"
                }; // команда для получения информации о декларации из базы данных по ID этой декларации
                cmd.Parameters.AddWithValue("ID", id);
                // Reads the declaration's XmlProperties column through AppData.Connection, using
                // the id as a parameter. If no row is found or the value is not a string, xdom is
                // null and string.Format inserts nothing in its place.
                string xdom = cmd.ExecuteScalar() as string; // создание строки в которую записанны основыне XML атрибуты документа
                // Wraps the stored XML in a Root element with the document type as a number,
                // today's date as dd.MM.yyyy, Version 1 and the XDome transport type as a number,
                // then writes it with WriteXD3.
                string ds2 = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>", //Root - корневой элемент XML файла
                    xdom, (int)DocumentType.TDTransport, DateTime.Today.ToString("dd.MM.yyyy", Core.FormatInfo.DateTimeFormat), 1, (int)TransportType.XDome);
                Core.FileUtils.WriteXD3(saveFileDialog.FileName, ds2);
            }
        }
    }
    
}
