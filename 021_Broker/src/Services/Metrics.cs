/*
 * Adds to named usage counters in the Statistic table. Inc passes a step of 1 to WriteStatToDB,
 * which runs one insert-or-update statement on the shared MSSQLUtils connection, using AppData's
 * current user ID and active key number.
 */
using BrokerDataClasses;
using Sector.Core;
using System;
using System.Data.SqlClient;

namespace Broker.Services
{
    public class Metrics
    {
        public static void Inc(string counterName)
        {
            WriteStatToDB(counterName, 1);
        }
        /// <summary>
        /// Rows are matched by KeyNum and the prefixed counter name, not by UserID, so UserID is
        /// written only when the row is first inserted. For example, three Inc("X") calls leave
        /// STS_X at 3. Any exception is caught and discarded, so callers never see a failure.
        /// </summary>
        private static void WriteStatToDB(string counterName, int counterValue)
        {
            try
            {
                Guid userID = AppData.UserID;
                string keyNum = AppData.ActiveKeyNum;
                using (SqlCommand command = new SqlCommand("", MSSQLUtils.Connection))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = " IF NOT EXISTS( SELECT [CounterName] FROM [dbo].[Statistic] WHERE [KeyNum] = @keyNum AND [CounterName] = @counterName) "
                    + "INSERT INTO [dbo].[Statistic] ([UserID], [KeyNum], [CounterName], [CounterValue]) VALUES(@userID, @keyNum, @counterName, @counterValue) "
                    + " ELSE "
                    + " UPDATE [dbo].[Statistic] "
                    + " SET [CounterValue] = [CounterValue]+@counterValue"
                    + " WHERE [KeyNum] = @keyNum AND [CounterName] = @counterName";
                    command.Parameters.AddWithValue("userID", userID);
                    command.Parameters.AddWithValue("keyNum", keyNum);
                    command.Parameters.AddWithValue("counterName", "STS_" + counterName);
                    command.Parameters.AddWithValue("counterValue", counterValue);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
