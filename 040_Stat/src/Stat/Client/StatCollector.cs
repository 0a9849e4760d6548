/*
 * Queues statistics in the StatPay SQL table and uploads them to StatService. SaveStatTD and
 * SaveStatDT serialize data to JSON and insert rows with State 0 and TryCount 0. SendStat reads
 * rows with State 0 and TryCount below 100 and increments each TryCount before sending. It then
 * zips each payload under an AES-256 password built from the row's KeyNo and an auth key from the
 * service, and marks accepted rows SendOK. Connection is never opened or closed here, so the
 * caller must supply an open one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Ionic.Zip;
using Stat.Service;
using System.IO;
using System.Data;




using Stat.Contract;




using Newtonsoft.Json;

namespace Stat.Client
{
    public class StatCollector
    {

        public System.Net.IWebProxy Proxy { get; set; }
        public SqlConnection Connection { get; set; }

        /// <summary>
        /// Uses the fixed password "hardwareinfo" and does not check IsConnected. Exceptions
        /// propagate to the caller, unlike Ping and SendStat, which return them inside a
        /// SendResult.
        /// </summary>
        public SendResult SendHardwareInfo(string url, string dataStr,VerInfo verInfo)
        { 
            StatClient client = StatClient.GetStatClient(url, this.Proxy);
            try
            {
                Stream arc = Arch(dataStr, "hardwareinfo");
                return client.StatChannel.SendHardwareInfo(Utils.ReadFully(arc), verInfo);
            }
            finally
            {
                client.Disposable();
            }
        }

        public SendResult Ping(string url)
        {
            StatClient client = null;
            try
            {
                client = StatClient.GetStatClient(url, this.Proxy);
                // The service is expected to echo the value 10. ErrorCode 20 means a mismatch and
                // 1000 means an exception.
                var z = client.StatChannel.Ping(10);
                if (z != 10)
                {
                    return new SendResult() { IsSuccess = false, ErrorCode = 20, ErrorStr = "unable to connect to StatService" };  
                }

                return new SendResult() { IsSuccess = true };                
            }
            catch (Exception ex)
            {
                return new SendResult() { IsSuccess = false, ErrorStr = ex.ToString(), ErrorCode = 1000 };
            }
            finally
            {
                client?.Disposable();
            }
        }
        /// <summary>
        /// Отправка данных сбора из БД на StatService
        /// </summary>
        public SendResult SendStat(string url)
        { 
            StatClient client = null;
            try
            {
                // TryCount is already incremented for every returned row, so an attempt counts
                // even if the connection below fails. After 100 attempts a row is no longer
                // selected.
                var items = GetReadyForSend();

                // An empty queue succeeds without contacting the service.
                if (items.Count == 0)
                    return new SendResult() { IsSuccess = true, ErrorStr = "nothing to send" };

                client = StatClient.GetStatClient(url, this.Proxy);
                if (!client.IsConnected)
                    return new SendResult() { IsSuccess = false, ErrorCode = 10, ErrorStr = "unable to connect to StatService" };

                var h = client.StatChannel.Ping(10);
                if (h != 10)
                    return new SendResult() { IsSuccess = false, ErrorCode = 20, ErrorStr = "unable to connect to StatService" };

                // One auth request is made per call. Its AuthKey feeds every item's zip password,
                // and its TokenID goes with each send.
                AuthRequest authreq = client.StatChannel.GetAuthRequest();
                var authKey = authreq.AuthKey; var tokenId = authreq.TokenID;

                string lastError = string.Empty;
                    // For Each item ...
                foreach (var spi in items)
			    {
				    string pass = GetPass(spi.KeyNo, authKey);
                    Stream archData = Arch(spi.Data, pass);
                    var dtInfo = new DTInfo() { KeyNo = spi.KeyNo, NumID = spi.NumID};
                    SendResult result = null;
                    // Only DT and TD rows are sent. Any other DataType leaves result null and is
                    // recorded as an error.
                    if (spi.DataType == StatDataTypeEnum.DT)
                    {
                        result = client.StatChannel.SendDT(tokenId, dtInfo, Utils.ReadFully(archData));
                    }
                    if (spi.DataType == StatDataTypeEnum.TD)
                    {
                        var data = Utils.ReadFully(archData);
                        result = client.StatChannel.SendTD(tokenId, dtInfo, data);
                    }
                    // Rows sent successfully are marked even if other rows fail. Failed rows keep
                    // State 0 so a later call retries them, and their error texts are concatenated
                    // without separators.
                    if (result == null)
                    {
                        lastError += "cant resolve send state";
                    }
                    else if (result.IsSuccess)
                    {
                        SendComplete(spi.ID, StatState.SendOK);
                    }
                    else
                    {
                        lastError += "Error:" + result.ErrorStr;
                    }
   
			    }
                // Succeeds only if no item added error text.
                return new SendResult() { IsSuccess = string.IsNullOrEmpty(lastError), ErrorStr = lastError };
            }
            catch (Exception ex)
            {
                return new SendResult() { IsSuccess = false, ErrorStr = "SendStat error!" + ex.Message };
            }
            finally
            {
                client?.Disposable();
            }

        }

        List<StatPayItem> GetReadyForSend()
        {
            var items = new List<StatPayItem>();
            // Rows with TryCount 100 or more are never picked up again.
            using (SqlCommand c = new SqlCommand("select * from [dbo].[StatPay] where [State] = 0 AND TryCount < 100", this.Connection))
            {
                using (SqlDataReader r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var spi = new StatPayItem()
                        {
                            Data = r.GetString(r.GetOrdinal("Data")),
                            ID = r.GetGuid(r.GetOrdinal("ID")),                         
                            KeyNo = r.GetString(r.GetOrdinal("KeyNo")),
                            NumID = r.GetString(r.GetOrdinal("NumID")),
                            DataType = (StatDataTypeEnum)r.GetInt32(r.GetOrdinal("DataType"))
                        };
                        items.Add(spi);
                    }
                }
            }

            // The updates run only after the reader is disposed, because without MARS a
            // SqlConnection allows only one open reader and the same connection is used.
            foreach (var id in items.Select(e => e.ID))
            {
                this.Try(id);
            }

            return items;
        }

        bool SendComplete(Guid id, StatState state)
        {
            using (SqlCommand c = new SqlCommand("update dbo.StatPay SET [State] = @state where [ID] = @id", this.Connection))
            {
                c.Parameters.AddWithValue("id", id);
                c.Parameters.AddWithValue("state", (int)state);
                // Reports true only when exactly one row matched the ID.
                return c.ExecuteNonQuery() == 1;
			}
        }
        bool Try(Guid id)
        {
            using (SqlCommand c = new SqlCommand("update dbo.StatPay SET [TryCount] = [TryCount] + 1 where [ID] = @id", this.Connection))
            {
                c.Parameters.AddWithValue("id", id);
                return c.ExecuteNonQuery() == 1;
            }
        }

        string GetPass(string keyNo, string auth)
        {
            // Returns the MD5 digest in hex of the concatenation. For example, KeyNo "K1" with
            // auth "A" hashes the string "ADDK1SOMEASALT".
            var pass = Utils.CalculateMd5Hash("ADD" + keyNo + "SOME" + auth + "SALT");
            return pass;
        }

        /// <summary>
        /// Packs any payload string, not only DT data, as UTF-16 bytes into a single zip entry
        /// named "dtInfo".
        /// </summary>
        Stream Arch(string dtInfo, string password)
        {
            Stream result = new MemoryStream();
            using (ZipFile z = new ZipFile(Encoding.Unicode))
            {
                var data = Encoding.Unicode.GetBytes(dtInfo);
                // Password and encryption must be set before AddEntry: they apply only to entries
                // added afterwards, so this entry is AES-256 encrypted.
                z.Password = password;
                z.Encryption = EncryptionAlgorithm.WinZipAes256;
                z.AddEntry("dtInfo", data);
                z.Save(result);
            }
            // Rewound so that ReadFully copies the whole archive from the start.
            result.Position = 0;
            return result;
        }

        public SaveResult SaveStatTD(DTInfo dti, TDData tdData)
        {
            try
            {
                // Serialization and insert errors are caught and returned as text rather than
                // thrown.
                var tddataJson = Newtonsoft.Json.JsonConvert.SerializeObject(tdData);
                return SaveToDB(dti, tddataJson,  StatDataTypeEnum.TD); 
            }
            catch (Exception ex)
            {
                return new SaveResult() { ErrorStr = ex.ToString(), IsSuccess = false };
            }
        }

        public SaveResult SaveStatDT(DTInfo dti, DTData dtData)
        {
            try
            {
                var tddataJson = Newtonsoft.Json.JsonConvert.SerializeObject(dtData);
                return SaveToDB(dti, tddataJson, StatDataTypeEnum.DT);
            }
            catch (Exception ex)
            {
                return new SaveResult() { ErrorStr = ex.ToString(), IsSuccess = false };
            }
        }

        /// <summary>
        /// Inserts a new GUID, the local time, and State 0 with TryCount 0, which are exactly the
        /// values GetReadyForSend selects.
        /// </summary>
        SaveResult SaveToDB(DTInfo dti, string jsonData, StatDataTypeEnum datatype)
        {
                using (
                    var c =
                        new SqlCommand(
                            "insert into dbo.StatPay (ID, EventDate,NumID,KeyNo,Data,State,TryCount,DataType) values(@id,@date,@num,@key,@data,0,0,@datatype)",
                            this.Connection))
                {
                    c.Parameters.AddWithValue("id", Guid.NewGuid());
                    c.Parameters.AddWithValue("date", DateTime.Now);
                    c.Parameters.AddWithValue("num", dti.NumID);
                    c.Parameters.AddWithValue("key", dti.KeyNo);
                    c.Parameters.AddWithValue("data", jsonData);
                    c.Parameters.AddWithValue("datatype", (int) datatype);
                    var result = c.ExecuteNonQuery() == 1;
                    return new SaveResult() {ErrorStr = "", IsSuccess = result};
                }
        }
    }
}
