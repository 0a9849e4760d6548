/*
 * Loads the act documents from the ActDoc table into DocList for a document browser, and hands
 * open, new-document and copy requests on to the main window. The constructor sets the captions
 * and reads the version name from the version row with id 1. FillDocDataList builds one
 * DocDataCashBlock per row and fills it between BeginLoad and EndLoad, so its flag setters do not
 * write back while stored values are copied in. OpenDoc first checks whether the main window
 * already holds the act, and only otherwise takes a lock through DocLocker before loading it.
 */
using Sector.Core;
using System;
using System.Data.SqlClient;
using System.Linq;
using BrokerDataClasses;
using System.Windows;

namespace CashBlock
{
    class CashBlockDataShow : DataShowBase
    {
        /// <summary>
        /// Every override below calls into this window, so it must not be null.
        /// </summary>
        MainWindow fMainWindow;
        public CashBlockDataShow(MainWindow AMainWindow): base()
        {
            fMainWindow = AMainWindow;
            Caption = "Кассовый блок";
            CaptionNewDoc = "Новый акт";
            // When there is no row with id 1, or its VerName is NULL, Version becomes "-------".
            SqlCommand CMD = new SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (SqlDataReader reader = CMD.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    reader.Read();
                    if (reader["VerName"] != DBNull.Value)
                        Version = (string)reader["VerName"];
                    else
                        Version = "-------";
                }
                else
                    Version = "-------";
            }
            Id = 10;
        }

        public override void FillDocDataList()
        {
            // Clearing first makes a repeated call replace the list instead of appending
            // duplicates.
            DocList.Clear();

            // Rows come newest first, and the left join keeps acts with no matching user, whose
            // User then stays unset.
            SqlCommand CMD = new SqlCommand("select act.id,act.createdate,act.userid,act.numid,act.receiver,act.nondscost,act.nds,act.price,act.isinvoice,act.isreport,u.Name as [user] from actdoc act left join users u on u.id=act.UserID order by CreateDate desc", MSSQLUtils.Connection);
            using (SqlDataReader reader = CMD.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocDataCashBlock Doc = new DocDataCashBlock();
                    // BeginLoad stops the Logical1 and Logical2 setters from running UPDATE
                    // statements, and finally restores normal behaviour even when a cast throws;
                    // the exception still propagates and that row is not added.
                    Doc.BeginLoad();
                    try
                    {
                        // ID is cast without a NULL check, so each row must have an ID.
                        Doc.ID = (Guid)reader["ID"];
                        if (reader["CreateDate"] != DBNull.Value)
                            Doc.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                        if (reader["UserID"] != DBNull.Value)
                            Doc.UserID = (Guid)reader["UserID"];

                        if (reader["User"] != DBNull.Value)
                            Doc.User = (string)reader["User"];

                        if (reader["NumID"] != DBNull.Value)
                            Doc.NumID = (string)reader["NumID"];


                        if (reader["Receiver"] != DBNull.Value)
                            Doc.forwarder = (string)reader["Receiver"];

                        // The "0.##" format drops trailing zeros, so 1234.50 becomes "1234.5" and
                        // 100.00 becomes "100"; the decimal separator follows the current culture.
                        if (reader["NoNDSCost"] != DBNull.Value)
                            Doc.Reserve1 = ((decimal)reader["NoNDSCost"]).ToString("0.##");

                        if (reader["NDS"] != DBNull.Value)
                            Doc.Reserve2 = ((decimal)reader["NDS"]).ToString("0.##");

                        if (reader["Price"] != DBNull.Value)
                            Doc.Reserve3 = ((decimal)reader["Price"]).ToString("0.##");

                        if (reader["IsInvoice"] != DBNull.Value)
                            Doc.Logical1 = ((bool)reader["IsInvoice"]);

                        if (reader["IsReport"] != DBNull.Value)
                            Doc.Logical2 = ((bool)reader["IsReport"]);
                    }
                    finally
                    {
                        Doc.EndLoad();
                    }

                    DocList.Add(Doc);
                }
            }
        }

        public override void OpenDoc(Guid id)
        {
            // When the act is already open, the existing view is brought up and no second lock is
            // taken.
            if (fMainWindow.ActAlreadyOpened(id))
            {
                fMainWindow.OpenActMain();
                return;
            }

            string UserName, ComputerName;
            // When the lock fails, the out values name the user and computer holding it, and these
            // are shown in the warning.
            if (DocLocker.Open(id, DocumentType.ActDoc, out UserName, out ComputerName))
            {
                fMainWindow.LoadAct(id);
            }
            else
            {
                MessageBox.Show(String.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}",
                                            UserName, ComputerName), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public override void NewDoc()
        {
            fMainWindow.NewAct();
        }

        public override void CreateCopy(Guid id)
        {
            fMainWindow.CreateCopy(id);
        }
    }
}
