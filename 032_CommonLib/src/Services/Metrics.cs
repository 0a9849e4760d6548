/*
 * Increments a named usage counter in the Statistic table. Inc adds 1 to the row for the current
 * key number, the prefixed counter name and today's UTC date, and inserts the row if it does not
 * exist. Nothing is written while UIService.CanInteract is false. Every exception is swallowed, so
 * a failed write never reaches the caller.
 */
using BrokerDataClasses;
using System;
using System.Data;
using System.Data.SqlClient;
using Sector.Core;

namespace CommonLib.Services
{
    public class Metrics
    {
        public static void Inc(string counterName)
        {
            WriteStatToDB(counterName, 1);
        }

        private static void WriteStatToDB(string counterName, int counterValue)
        {
            try
            {
                if (UIService.CanInteract == false) return;

                var userID = AppData.UserID;
                var keyNum = AppData.ActiveKeyNum;

                // Uses the shared connection from MSSQLUtils without opening or disposing it; only
                // the command is disposed.
                using (var cmd = new SqlCommand("", MSSQLUtils.Connection))
                {
                    cmd.CommandType = CommandType.Text;
                    // The INSERT lists no EventDate column. The existence check and the UPDATE
                    // both match on KeyNum, the counter name and EventDate equal to the date
                    // parameter.
                    cmd.CommandText = @" IF NOT EXISTS( SELECT [CounterName] FROM [dbo].[Statistic] WHERE [KeyNum] = @keyNum AND [CounterName] = @counterName and [EventDate] = @currentDate) INSERT INTO [dbo].[Statistic] ([UserID], [KeyNum], [CounterName], [CounterValue]) VALUES(@userID, @keyNum, @counterName, @counterValue)  ELSE  UPDATE [dbo].[Statistic]  SET [CounterValue] = [CounterValue]+@counterValue WHERE [KeyNum] = @keyNum AND [CounterName] = @counterName AND [EventDate] = @currentDate";
                    cmd.Parameters.AddWithValue("userID", userID);
                    cmd.Parameters.AddWithValue("keyNum", keyNum);
                    // Names are stored with an STS_ prefix, so Inc("Open") writes STS_Open.
                    cmd.Parameters.AddWithValue("counterName", $"STS_{counterName}");
                    cmd.Parameters.AddWithValue("counterValue", counterValue);
                    // The date is passed as a yyyy-MM-dd string taken from the UTC clock, not
                    // local time.
                    cmd.Parameters.AddWithValue("currentDate", DateTime.UtcNow.ToString("yyyy-MM-dd"));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
