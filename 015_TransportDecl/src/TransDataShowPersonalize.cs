/*
 * Splits the transport declaration browser into two lists by owner. MyDocList gets the current
 * user's declarations and DocList gets everyone else's, and both leave out rows marked deleted.
 * Both queries bind AppData.UserID as @userId. In SQL a NULL UserID matches neither = nor <>, so a
 * declaration without an owner appears in neither list. MoveToMyDocuments takes over a declaration
 * by loading it, setting its UserID to the current user and saving it. After that it matches the
 * "mine" query and not the "others" query.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.TDTransport;
using Microsoft.Win32;
using Sector.Core;
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows;

namespace TransportDecl
{
    class TransDataShowPersonalize : TransDataShow
    {

        public TransDataShowPersonalize(MainWindow AfMainForm) : base(AfMainForm)
        {
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task with the value true. An
        /// exception from Load or Save is thrown straight to the caller rather than placed in the
        /// task.
        /// </summary>
        public override Task<bool> MoveToMyDocuments(Guid id, IDialogService dialogService)
        {          
            TDTransportMain doc = new TDTransportMain(null);
            doc.ID = id;
            // IsLoaded is cleared before Load on a document built only from its ID.
            doc.IsLoaded = false;
            doc.Load();
            // Only UserID is changed before saving. The rest of the document is saved as it was
            // loaded.
            doc.UserID = AppData.UserID;
            doc.Save();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Same columns, number format and NULL handling as the base DocList fill, but limited to
        /// rows where TDTransport.UserID equals the current user. Each row is marked DocState.Mine.
        /// </summary>
        public override void FillMyDocDataList()
        {
            this.MyDocList.Clear();
            SqlCommand command = new SqlCommand("select TDTransport.ID,IsImport,CustomsCode,RegTransportModeCode,GTDNumber,G4FullName,TDTransport.CreateDate,TDTransport.Date,TDTransport.Comment,TDTransport.UserID,u.Name as [User] from TDTransport left join users u on u.id=TDTransport.UserID where IsDeleted = 0 and TDTransport.UserID = @userId order by CreateDate Desc", MSSQLUtils.Connection);
            command.Parameters.AddWithValue("@userId", AppData.UserID);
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
                    newItem.State = DocState.Mine;
                    this.MyDocList.Add(newItem);
                }
            }
        }
      
        public override void FillDocDataList()
        {
            this.DocList.Clear();
            SqlCommand command = new SqlCommand("select TDTransport.ID,IsImport,CustomsCode,RegTransportModeCode,GTDNumber,G4FullName,TDTransport.CreateDate,TDTransport.Date,TDTransport.Comment,TDTransport.UserID,u.Name as [User], u.IsRemote as [IsUserRemote] from TDTransport left join users u on u.id=TDTransport.UserID where IsDeleted = 0 and TDTransport.UserID <> @userId order by CreateDate Desc", MSSQLUtils.Connection);
            command.Parameters.AddWithValue("@userId", AppData.UserID);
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
                    newItem.NumID = string.Format("{0}/{1}/{2} {3}", CustomsCode, newItem.GTDDate.ToString("ddMMyy"), TransportTypeCode, DocNum);
                    if (reader["CreateDate"] != DBNull.Value)
                        newItem.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    if (reader["User"] != DBNull.Value)
                    {
                        string user = (string)reader["User"];
                        // A user named exactly "Admin" is shown as "—". Any other name is shown
                        // unchanged, and a NULL name leaves User unset.
                        newItem.User = user == "Admin" ? "—" : user;
                    }
                    if (reader["Comment"] != DBNull.Value)
                        newItem.Comment = (string)reader["Comment"];
                    if (reader["UserID"] != DBNull.Value)
                        newItem.UserID = (Guid)reader["UserID"];
                    if (reader["IsUserRemote"] != DBNull.Value)
                        newItem.IsUserRemote = (bool) reader["IsUserRemote"];
                    if (reader["G4FullName"] != DBNull.Value)
                        newItem.forwarder = (string)reader["G4FullName"];
                    if (reader["IsImport"] != DBNull.Value)
                        newItem.Direction = (bool)reader["IsImport"] == true ? "ИМ" : "ЭК";
                    newItem.ID = (Guid)reader["ID"];
                    // These rows are also marked DocState.Mine, the same state used in
                    // FillMyDocDataList.
                    newItem.State = DocState.Mine;
                    this.DocList.Add(newItem);
                }
            }
        }
    }
}
