/*
 * Loads transit declaration summaries from the gtd table into two lists: one for the current user
 * and one for everyone else. Both queries filter on DocTypeID 1 and non-deleted rows and sort
 * newest first. They split the rows on UserID against AppData.UserID. Each row becomes a DocData
 * marked DocState.Load, and a property is copied only when its column is not NULL.
 * MoveToMyDocuments reassigns a single declaration to the current user, so it appears in the first
 * list on the next refill. Both fill methods run on the shared MSSQLUtils.Connection, which must
 * be open for ExecuteReader.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Transit;
using Sector.Core;

namespace Transit
{
    internal class TransDataShowPersonalizate : TransDataShow
    {
        public TransDataShowPersonalizate(MainWindow AfMainForm) : base(AfMainForm)
        {
        }

        /// <summary>
        /// Completes synchronously. The declaration is loaded by ID, its owner is replaced with the
        /// current user, and it is saved back.
        /// </summary>
        public override Task<bool> MoveToMyDocuments(Guid id, IDialogService dialogService)
        {
            var td = new TD((SaveObject)null) { ID = id };
            // IsLoaded is cleared before Load is called on the object that carries only the ID.
            td.IsLoaded = false;
            td.Load();
            td.UserID = AppData.UserID;
            td.Save();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Заполнение данных о транзитных декларациях принадлежащим "док.практикам"
        /// </summary>
        public override void FillMyDocDataList()
        {
            // The list is cleared first, so each call replaces its contents rather than appending
            // to them.
            MyDocList.Clear();

            // Rows whose UserID is NULL satisfy neither this "=" filter nor the "<>" filter in
            // FillDocDataList, so they appear in neither list.
            var cmd = new SqlCommand(@"
select gtd.ID
		,gtd.ExecutionDate
		,gtd.NumID
		,gtd.Comment
		,CreateDate
		,Direction
		,[Proc]
		,forwarder
		,consignee
		,CountGoody
		,GTDDate
		,KeyNum,Num
		,DopInfo
		,UserID
		, Resolution
		, MovementFeature
		from gtd 
		where DocTypeID = 1 and IsDeleted = 0 and gtd.UserID = @userId
		order by CreateDate Desc", MSSQLUtils.Connection);
            cmd.Parameters.AddWithValue("@userId", AppData.UserID);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Fields whose column is NULL keep DocData's defaults.
                    var docData = new DocData();
                    if (reader["Comment"] != DBNull.Value)
                    {
                        docData.Comment = (string)reader["Comment"];
                    }
                    if (reader["NumID"] != DBNull.Value)
                    {
                        docData.NumID = (string)reader["NumID"];
                    }
                    if (reader["CreateDate"] != DBNull.Value)
                    {
                        docData.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    }
                    if (reader["Direction"] != DBNull.Value)
                    {
                        docData.Direction = (string)reader["Direction"];
                    }
                    if (reader["Proc"] != DBNull.Value)
                    {
                        docData.Proc = (string)reader["Proc"];
                    }
                    if (reader["forwarder"] != DBNull.Value)
                    {
                        docData.forwarder = (string)reader["forwarder"];
                    }
                    if (reader["consignee"] != DBNull.Value)
                    {
                        docData.consignee = (string)reader["consignee"];
                    }
                    if (reader["CountGoody"] != DBNull.Value)
                    {
                        // Convert.ToInt32 accepts any numeric column type, unlike a direct
                        // unboxing cast.
                        docData.CountGoody = (Int32)Convert.ToInt32(reader["CountGoody"]);
                    }
                    if (reader["ExecutionDate"] != DBNull.Value)
                    {
                        // DocData.GTDDate is filled from the ExecutionDate column. The selected
                        // GTDDate column is not read.
                        docData.GTDDate = Convert.ToDateTime(reader["ExecutionDate"]);
                    }
                    if (reader["KeyNum"] != DBNull.Value)
                    {
                        docData.KeyNum = (string)reader["KeyNum"];
                    }
                    if (reader["Num"] != DBNull.Value)
                    {
                        docData.Num = (string)reader["Num"];
                    }
                    if (reader["DopInfo"] != DBNull.Value)
                    {
                        docData.DopInfo = (string)reader["DopInfo"];
                    }
                    if (reader["UserID"] != DBNull.Value)
                    {
                        docData.UserID = (Guid)reader["UserID"];
                    }
                    if (reader["Resolution"] != DBNull.Value)
                    {
                        // Unboxing to the enum only works if the column's CLR type matches the
                        // enum's underlying type. An int column with an int-based enum succeeds;
                        // any other type throws InvalidCastException.
                        docData.TransitResolution = (TransitResolution)reader["Resolution"];
                    }
                    if (reader["MovementFeature"] != DBNull.Value)
                    {
                        docData.TransitMovementFeature = (string)reader["MovementFeature"];
                    }

                    // ID is read without a NULL check because it is required for every row.
                    docData.ID = (Guid)reader["ID"];
                    docData.State = DocState.Load;
                    this.MyDocList.Add(docData);
                }
            }
        }

        /// <summary>
        /// Заполнение данных о транзитных декларациях прочих пользователей
        /// </summary>
        public override void FillDocDataList()
        {
            // Rebuilt from scratch on each call, like MyDocList.
            DocList.Clear();

            // The left join keeps declarations whose owner has no users row. User and IsUserRemote
            // are then NULL and are left unset.
            var cmd = new SqlCommand(@"
select gtd.ID
, gtd.ExecutionDate
, gtd.NumID
, gtd.Comment
, CreateDate
, Direction
, [Proc]
, forwarder
, consignee
, CountGoody
, GTDDate
, KeyNum
, Num
, DopInfo
, UserID
, u.Name as [User]
, Resolution
, MovementFeature
, u.IsRemote as [IsUserRemote]
from gtd 
left join users u on u.id=gtd.UserID
where DocTypeID = 1 and IsDeleted = 0 and gtd.UserID <> @userId
order by CreateDate Desc", MSSQLUtils.Connection);
            cmd.Parameters.AddWithValue("@userId", AppData.UserID);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var docData = new DocData();
                    if (reader["Comment"] != DBNull.Value)
                    {
                        docData.Comment = (string)reader["Comment"];
                    }
                    if (reader["NumID"] != DBNull.Value)
                    {
                        docData.NumID = (string)reader["NumID"];
                    }
                    if (reader["CreateDate"] != DBNull.Value)
                    {
                        docData.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    }
                    if (reader["Direction"] != DBNull.Value)
                    {
                        docData.Direction = (string)reader["Direction"];
                    }
                    if (reader["Proc"] != DBNull.Value)
                    {
                        docData.Proc = (string)reader["Proc"];
                    }
                    if (reader["forwarder"] != DBNull.Value)
                    {
                        docData.forwarder = (string)reader["forwarder"];
                    }
                    if (reader["consignee"] != DBNull.Value)
                    {
                        docData.consignee = (string)reader["consignee"];
                    }
                    if (reader["CountGoody"] != DBNull.Value)
                    {
                        docData.CountGoody = (Int32)Convert.ToInt32(reader["CountGoody"]);
                    }
                    if (reader["ExecutionDate"] != DBNull.Value)
                    {
                        docData.GTDDate = Convert.ToDateTime(reader["ExecutionDate"]);
                    }
                    if (reader["KeyNum"] != DBNull.Value)
                    {
                        docData.KeyNum = (string)reader["KeyNum"];
                    }
                    if (reader["Num"] != DBNull.Value)
                    {
                        docData.Num = (string)reader["Num"];
                    }
                    if (reader["User"] != DBNull.Value)
                    {
                        var user = (string)reader["User"];
                        // The account named "Admin" is shown as a dash instead of its name.
                        docData.User = (user == "Admin") ? "—" : user;
                    }
                    if (reader["DopInfo"] != DBNull.Value)
                    {
                        docData.DopInfo = (string)reader["DopInfo"];
                    }
                    if (reader["UserID"] != DBNull.Value)
                    {
                        docData.UserID = (Guid)reader["UserID"];
                    }
                    if (reader["IsUserRemote"] != DBNull.Value)
                    {
                        // Cast directly to bool, so the column must come back as a SQL bit.
                        docData.IsUserRemote = (bool)reader["IsUserRemote"];
                    }
                    if (reader["Resolution"] != DBNull.Value)
                    {
                        docData.TransitResolution = (TransitResolution)reader["Resolution"];
                    }
                    if (reader["MovementFeature"] != DBNull.Value)
                    {
                        docData.TransitMovementFeature = (string)reader["MovementFeature"];
                    }

                    docData.ID = (Guid)reader["ID"];
                    docData.State = DocState.Load;
                    this.DocList.Add(docData);
                }
            }
        }
    }
}
