using System;
using System.Data.SqlClient;
using BrokerDataClasses;
using Sector.Core;

namespace Broker.StatementDT
{
    /// <summary>
    /// The start page's source for the statements before release (table StatementDT): the statements not in the
    /// trash, newest first, with their number, procedure, sender, receiver and goods count.
    /// </summary>
    public class StatementDTDataShow : DataShowBase
    {
        public StatementDTDataShow()
        {
            Caption = "Заявления до выпуска";
            CaptionNewDoc = "";
            CaptionNewDoc2 = "";
            CaptionNewVEDGTD = "";
        }

        public override void FillDocDataList()
        {
            DocList.Clear();
            SqlCommand command = new SqlCommand("select sd.ID, sd.CreateDate, sd.Num, sd.[Proc], sd.Sender, sd.Receiver, sd.CountGoods, sd.Comment, sd.UserID, u.Name as [User] from StatementDT sd left join users u on u.id=sd.UserID where DocTypeID = 0 and IsDeleted = 0 order by CreateDate Desc", MSSQLUtils.Connection);
            using (SqlDataReader r = command.ExecuteReader())
            {
                while (r.Read())
                {
                    DocData d = new DocData();
                    d.ID = (Guid)r["ID"];
                    if (r["CreateDate"] != DBNull.Value) d.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                    if (r["Num"] != DBNull.Value) d.Num = (string)r["Num"];
                    if (r["Proc"] != DBNull.Value) d.Proc = (string)r["Proc"];
                    if (r["Sender"] != DBNull.Value) d.forwarder = (string)r["Sender"];
                    if (r["Receiver"] != DBNull.Value) d.consignee = (string)r["Receiver"];
                    if (r["CountGoods"] != DBNull.Value) d.CountGoody = Convert.ToInt32(r["CountGoods"]);
                    if (r["Comment"] != DBNull.Value) d.Comment = (string)r["Comment"];
                    if (r["UserID"] != DBNull.Value) d.UserID = (Guid)r["UserID"];
                    if (r["User"] != DBNull.Value) d.User = (string)r["User"];
                    DocList.Add(d);
                }
            }
        }
    }
}
