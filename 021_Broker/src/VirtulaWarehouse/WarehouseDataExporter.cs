/*
 * Builds a JSON payload from a GTD object and POSTs it to a given URL. The constructor checks its
 * inputs. Send gets the data from GetData, serializes it with DataContractJsonSerializer, and
 * optionally writes the JSON to a file. It then uploads the JSON as UTF-8 application/json through
 * the proxy loaded from ProxySettings. The outcome comes back as a (success, error text) tuple
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using BrokerDataClasses;
using DevExpress.Xpf.Core;
using ProxySettingsProvider;

namespace Broker.VirtulaWarehouse
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// The member names and Order values fix the JSON shape:
    /// {"importer":…,"products":[{"code":…,"count":…}],"num":…,"date":…,"type":…}.
    /// </summary>
    [DataContract]
    public class GTDExportData
    {
        [DataMember(Name = "importer", Order = 0)]
        public string Importer { get; set; }

        [DataMember(Name = "products", Order = 1)]
        public List<GTDExportProduct> Products { get; set; }

        [DataMember(Name = "num", Order = 2)]
        public string GtdNumber { get; set; }

        [DataMember(Name = "date", Order = 3)]
        public string Date { get; set; }

        /// <summary>
        /// 1 by default; GetData sets it to 0 when the first goods item's duty code is "ПИ".
        /// </summary>
        [DataMember(Name = "type", Order = 4)]
        public int RateType { get; set; }
    }

    [DataContract]
    public class GTDExportProduct
    {
        [DataMember(Name = "code", Order = 0)]
        public string Code { get; set; }
        
        [DataMember(Name = "count", Order = 1)]
        public double Count { get; set; }
    }

    public class WarehouseDataExporter
    {
        private readonly GTD gtd;
        private readonly string sendUrl;

        /// <summary>
        /// Throws ArgumentNullException for a null gtd, for a null or empty URL, and also for a GTD
        /// with no goods, which guarantees that GetData can read Goodys[0].
        /// </summary>
        public WarehouseDataExporter(GTD gtd, string sendUrl)
        {
            if (gtd == null)
                throw new ArgumentNullException("gtd");
            if (String.IsNullOrEmpty(sendUrl))
                throw new ArgumentNullException("sendUrl");
            if(gtd.Goodys.Count < 1)
                throw new ArgumentNullException("gtd", "Goodys count!");

            this.sendUrl = sendUrl;
            this.gtd = gtd;

        }

        private IWebProxy GetProxy()
        {
            // Proxy settings are reloaded on every call.
            ProxySettingsProvider.ProxySettings aProxySettings = new ProxySettings();
            aProxySettings.LoadSettings();
            IWebProxy aProxy = aProxySettings.GetProxy();

            return aProxy;
        }

        private void SaveAsFile(string json, string savefileName)
        {
            // A null or empty name skips saving; an existing file is overwritten.
            if (String.IsNullOrEmpty(savefileName))
                return;
            File.WriteAllText(savefileName, json);
        }

        public Tuple<bool, string> Send(string savefileName)
        {
            try
            {
                GTDExportData data = GetData();

                MemoryStream stream1 = new MemoryStream();
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(GTDExportData));
                ser.WriteObject(stream1, data);
                // Rewinding to 0 lets ReadToString read back the JSON just written.
                stream1.Position = 0;
                var json = stream1.ReadToString();

                // A failed save is ignored so the upload still goes ahead.
                try
                {
                    SaveAsFile(json, savefileName);
                }
                catch (Exception)
                {
                }

                string result = "";
                using (var client = new System.Net.WebClient())
                {
                    client.Proxy = GetProxy();
                    client.Encoding = System.Text.Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";

                    result = client.UploadString(sendUrl, "POST", json);
                }


                // The server's reply is only written to the console; success means UploadString
                // returned without throwing.
                System.Console.WriteLine(result);
                return new Tuple<bool, string>(true, "");
            }
            catch (Exception ex_)
            {
                // Any failure, whether in building the data, setting up the proxy or the HTTP
                // request, returns false with the full exception text.
                return new Tuple<bool, string>(false, ex_.ToString());
            }
        }
        private GTDExportData GetData()
        {
            // Date is the time of export formatted as dd.MM.yyyy, not a value read from the GTD;
            // Importer requires gtd.g8 to be a Declarant.
            GTDExportData result = new GTDExportData
            {
                Importer = ((Declarant)gtd.g8).BIN,
                Date = DateTime.Now.ToString("dd.MM.yyyy"),
                GtdNumber = gtd.gA.StringValue,
                RateType = 1
            };

            if (gtd.Goodys[0].g36.Duty.Code == "ПИ")
            {
                result.RateType = 0;
            }

            result.Products = new List<GTDExportProduct>();
            foreach (var goody in gtd.Goodys)
            {
                // Uses the first entry of the group-description list, falling back to CurrentRec
                // when the list is empty; one product is added per goods item, in order.
                var groupInformation = goody.g31.GoodsGroupDescription.CurrentRec;
                if (goody.g31.GoodsGroupDescription.List.Count > 0)
                {
                    groupInformation = goody.g31.GoodsGroupDescription.List[0];
                }

                GTDExportProduct product = new GTDExportProduct
                    {
                        Code = groupInformation.GoodsMarking,
                        Count = (double)groupInformation.Quantity
                    };
                result.Products.Add(product);
            }

            return result;
        }
    }
}
