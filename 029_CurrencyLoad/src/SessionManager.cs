/*
 * Opens a SQL Server connection described by a .udl file and keeps a background thread that runs a
 * trivial query about once a minute. Connect builds the connection, opens it and starts that
 * thread. Disconnect, also reached through Dispose, raises the stop flag and then closes and
 * releases the connection. The ping thread reads Connection on each pass, so it also returns once
 * the connection is nulled or closed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;

namespace CurrencyLoad
{
    public class SessionManager : IDisposable
    {
        #region Global variables

        public SqlConnection Connection;
        /// <summary>
        /// Static, so one stop flag is shared by every instance and its ping thread; Connect clears
        /// it and Disconnect sets it.
        /// </summary>
        private static bool isExitPingThread;

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region Public methods

        public bool Connect(string fileUdl)
        {
            Connection = CreateConnection(fileUdl);
            Connection.Open();
            if (IsConnected)
            {
                isExitPingThread = false;
                // The thread runs at the lowest priority and checks the flag every second, so
                // Disconnect stops it within about a second.
                new Thread(PingConnection) { Priority = ThreadPriority.Lowest }.Start();
            }
            return IsConnected;
        }

        /// <summary>
        ///     Закрыть существующее соединенеие
        /// </summary>
        public void Disconnect()
        {
            isExitPingThread = true;
            if (Connection == null)
            {
                return;
            }

            Connection.Close();
            Connection.Dispose();
            Connection = null;
        }

        public bool IsConnected => Connection.State == ConnectionState.Open;

        public string Server
        {
            get
            {
                if (Connection == null)
                {
                    return "";
                }

                return Connection.DataSource;
            }
        }

        public string Database => Connection == null ? "" : Connection.Database;

        #endregion

        #region Private methods

        /// <summary>
        ///     Создать соединение
        /// </summary>
        private static SqlConnection CreateConnection(string fileUdl)
        {
            if (!File.Exists(fileUdl))
            {
                throw new FileNotFoundException($"Не удалось найти файл подключения к базе: {fileUdl}");
            }

            var connectionString = "";
            using (var sr = File.OpenText(fileUdl))
            {
                // Only the last of the first three lines is kept. A .udl file normally holds its
                // connection string on the third line, after a header line and a comment line.
                for (var i = 0; i < 3; i++)
                {
                    if (!sr.EndOfStream)
                    {
                        connectionString = sr.ReadLine();
                    }
                }
            }

            var sb = new SqlConnectionStringBuilder
            {
                ApplicationName = "D-Sector TS",
                ConnectTimeout = 300,
                MultipleActiveResultSets = true,
                Pooling = false
            };

            // If that line is empty or missing, null is returned instead of a connection.
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }

            // Each semicolon-separated part is split at '=', and keys other than the six below,
            // such as Provider, are ignored. For example, "Provider=SQLOLEDB.1;Data
            // Source=srv;Integrated Security=SSPI" gives DataSource srv and IntegratedSecurity
            // true.
            foreach (var pair in connectionString.Split(';').Select(p => p.Split('=')))
            {
                switch (pair[0])
                {
                    case "Password":
                        sb.Password = pair[1];
                        break;
                    case "User ID":
                        sb.UserID = pair[1];
                        break;
                    case "Initial Catalog":
                        sb.InitialCatalog = pair[1];
                        break;
                    case "Data Source":
                        sb.DataSource = pair[1];
                        break;
                    case "Integrated Security":
                        // Only the exact value SSPI turns on Windows authentication; any other
                        // value turns it off.
                        sb.IntegratedSecurity = pair[1] == "SSPI";
                        break;
                    case "Persist Security Info":
                        var securityInfo = bool.Parse(pair[1]);
                        sb.PersistSecurityInfo = securityInfo;
                        break;
                }
            }


            return new SqlConnection(sb.ToString());
        }

        private void PingConnection()
        {
            while (!isExitPingThread)
            {
                // Sixty one-second sleeps make a one-minute wait that still ends within a second
                // of the flag being set.
                for (var timeout = 60000; timeout > 0; timeout -= 1000)
                {
                    if (isExitPingThread)
                    {
                        return;
                    }

                    Thread.Sleep(1000);
                }

                if (Connection == null || Connection.State == ConnectionState.Closed)
                {
                    return;
                }

                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Sends a cheap round trip over the connection; the returned session id is
                    // read and then discarded.
                    cmd.CommandText = "select @@spid";
                    using (var reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                    }
                }
            }
        }

        #endregion
    }
}
