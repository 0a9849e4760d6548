/*
 * Statement list provider that splits documents by owner. FillMyDocDataList loads the current
 * user's statements into MyDocList, and FillDocDataList loads everyone else's into DocList.
 * MoveToMyDocuments hands a document to the current user by rewriting its UserID. Both queries
 * filter on DocType 0 and IsDeleted 0, order by newest CreateDate and bind AppData.UserID to
 * @userId, and both mark every loaded row as Signed.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Broker.Statement;
using BrokerDataClasses;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Statement;
using Sector.Core;

// ReSharper disable once CheckNamespace
namespace Broker.Statement
{
    class StatementDataShowPersonalize : StatementDataShow
    {
        public StatementDataShowPersonalize(StatementWindow AfMainForm) : base(AfMainForm)
        {
        }

        public override Task<bool> MoveToMyDocuments(Guid id, IDialogService dialogService)
        {
            // The document is built with only its ID and with IsLoaded cleared, then Load reads
            // it, the owner is replaced with the current user and the document is saved back.
            var statementDoc = new StatementDoc((SaveObject)null) {ID = id};
            statementDoc.IsLoaded = false;
            statementDoc.Load();
            statementDoc.UserID = AppData.UserID;
            statementDoc.Save();
            // All the work above runs synchronously, so the returned task is already complete with
            // the value true.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Fills MyDocList with statements whose UserID equals the current user's ID, using the
        /// same column mapping as FillDocDataList but without the IsUserRemote column or the Admin
        /// name substitution.
        /// </summary>
        public override void FillMyDocDataList()
        {
            MyDocList.Clear();
            var command = new SqlCommand(
                @"select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, 
  sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User], sd.DocumentType from StatementDocs sd 
    left join users u on u.id=sd.UserID where DocType = 0 and IsDeleted = 0 and sd.UserID = @userId order by CreateDate Desc",
            MSSQLUtils.Connection);
            command.Parameters.AddWithValue("@userId", AppData.UserID);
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
                    // State is not read from the query; each row here is marked Signed whatever
                    // the stored document holds.
                    el.State = DocState.Signed;
                    MyDocList.Add(el);
                }
            }
        }

        /// <summary>
        /// Fills DocList with statements owned by any other user, and adds the owner's IsRemote
        /// flag from users as IsUserRemote.
        /// </summary>
        public override void FillDocDataList()
        {
            DocList.Clear();
            var command = new SqlCommand(
                @"select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, 
  sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User], sd.DocumentType, u.IsRemote as [IsUserRemote] from StatementDocs sd 
    left join users u on u.id=sd.UserID where DocType = 0 and IsDeleted = 0 and sd.UserID <> @userId order by CreateDate Desc",
            MSSQLUtils.Connection);
            // SQL treats UserID <> @userId as unknown when UserID is null, and the equality in
            // FillMyDocDataList also fails for null, so ownerless statements appear in neither
            // list.
            command.Parameters.AddWithValue("@userId", AppData.UserID);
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
                    {
                        var userName = (string)reader["User"];
                        // An owner named exactly Admin is shown as a dash; for example, User
                        // "Admin" becomes "—", while any other name is kept as read.
                        el.User = userName == "Admin" ? "—" : userName;
                    }
                    if (reader["UserID"] != DBNull.Value)
                        el.UserID = (Guid)reader["UserID"];
                    // IsRemote comes through the left join, so it is null when the owner has no
                    // users row, and IsUserRemote then keeps its default.
                    if (reader["IsUserRemote"] != DBNull.Value)
                        el.IsUserRemote = (bool)reader["IsUserRemote"];
                    if (reader["DocumentType"] != DBNull.Value)
                        el.StatementDocumentType = (StatementDocType)reader["DocumentType"];
                    el.State = DocState.Signed;
                    DocList.Add(el);
                }
            }
        }
    }
}
