/*
 * Downloads the published exchange rates for one date for the configured country and turns them
 * into CurrencyRates rows priced in that country's currency. It then replaces the stored rows for
 * that date with the new ones. SaveFromWeb dispatches to a per-country reader. Each reader fetches
 * XML through GetXmlString with the caller's proxy, fills the static webRates list and hands it to
 * SaveToDB. Currency codes are resolved to IDs through the shared Database.context.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml;
using CurrencyLibrary.Model;
using CurrencyExtension;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Globalization;
using System.Xml.Linq;
using System.Transactions;

namespace CurrencyLibrary.Core
{
    public static class WebWorker
    {
        /// <summary>
        /// Recreated at the start of each country reader and passed to SaveToDB; it is shared by
        /// all callers of the class.
        /// </summary>
        static List<CurrencyRates> webRates;

        /// <summary>
        /// Country programs other than Kazakhstan and Kyrgyzstan match no case and save nothing.
        /// </summary>
        public static void SaveFromWeb(DateTime date, IProxy proxy, IRequestCountryProgram requestCountryProgram)
        {
            switch (requestCountryProgram.GetCountryProgram())
            {
                case CountryProgram.Kazakhstan: SaveFromWebKZ(date, proxy); break;
                case CountryProgram.Kyrgyzstan: SaveFromWebKG(date, proxy); break;
            }
        }

        /// <summary>
        /// The feed is queried for the requested date in dd.MM.yyyy form. Each item's title is a
        /// currency code that must match exactly one Currencies row, or Single throws. The quant
        /// element gives the foreign unit count and description the price in KZT, read with
        /// invariant culture. Items with an empty title, quant or description are skipped.
        /// </summary>
        static void SaveFromWebKZ(DateTime date, IProxy proxy)
        {
            webRates = new List<CurrencyRates>();

            string _xml = GetXmlString(string.Format("https://nationalbank.kz/rss/get_rates.cfm?fdate={0}", date.ToString("dd.MM.yyyy")), proxy);

            if (string.IsNullOrEmpty(_xml))
            {
                throw new Exception("retuns empty answer!");
            }

            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, the parser fetches no external DTDs or entities referenced by the
            // response.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(_xml);
            XPathNavigator nav = xmldoc.CreateNavigator();

            XPathNodeIterator iterator1 = nav.Select("/rates/item");

            if (iterator1 != null)
            {
                while (iterator1.MoveNext())
                {

                    CurrencyRates rate = new CurrencyRates();

                    if (iterator1.Current.SelectSingleNode("title").Value != null)
                    {
                        if (!string.IsNullOrEmpty(iterator1.Current.SelectSingleNode("title").Value))
                        {
                            rate.CurrencyForeignID = Database.context.Currencies.Where(s => s.Alpha3 == iterator1.Current.SelectSingleNode("title").Value).Single().ID;

                            if (iterator1.Current.SelectSingleNode("quant").Value != null)
                            {
                                if (!string.IsNullOrEmpty(iterator1.Current.SelectSingleNode("quant").Value))
                                {
                                    rate.ForeignQty = Convert.ToInt32(iterator1.Current.SelectSingleNode("quant").Value);
                                    if (iterator1.Current.SelectSingleNode("description").Value != null)
                                    {
                                        if (!string.IsNullOrEmpty(iterator1.Current.SelectSingleNode("description").Value))
                                        {
                                            rate.BaseQty = Convert.ToDecimal(iterator1.Current.SelectSingleNode("description").Value, System.Globalization.CultureInfo.InvariantCulture);
                                            rate.CurrencyBaseID = Database.context.Currencies.Where(s => s.Alpha3 == "KZT").Single().ID;
                                            rate.IsManual = false;
                                            // The row carries the requested date, not a date taken
                                            // from the feed.
                                            rate.EventDate = date;
                                            rate.ID = Guid.NewGuid();
                                            webRates.Add(rate);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            SaveToDB(webRates, date);

        }

        /// <summary>
        /// Reads both feeds. A daily rate replaces the weekly one for the same currency pair, and
        /// weekly rates with no daily counterpart are kept; for example, a currency in both lists
        /// ends with only its daily row.
        /// </summary>
        static void SaveFromWebKG(DateTime date, IProxy proxy)
        {
            webRates = new List<CurrencyRates>();

            string xmlWeekly = GetXmlString("http://www.nbkr.kg/XML/weekly.xml", proxy);
            string xmlDaily = GetXmlString("http://www.nbkr.kg/XML/daily.xml", proxy);

            List<CurrencyRates> webRatesWeekly = GetKGRates(xmlWeekly, date);
            List<CurrencyRates> webRatesDaily = GetKGRates(xmlDaily, date);

            webRates.AddRange(webRatesWeekly);
            foreach (CurrencyRates rate in webRatesDaily)
            {
                CurrencyRates delrate = webRates.FirstOrDefault(a => a.CurrencyBaseID == rate.CurrencyBaseID && a.CurrencyForeignID == rate.CurrencyForeignID);
                if (delrate != null)
                {
                    webRates.Remove(delrate);
                }
                webRates.Add(rate);
            }

            SaveToDB(webRates, date);
        }

        /// <summary>
        /// A Currency element is used only when the requested date falls within its validity
        /// window. Values use comma decimals and are read with a matching NumberFormatInfo;
        /// nominals are whole numbers.
        /// </summary>
        static List<CurrencyRates> GetKGRates(string xml, DateTime date)
        {
            List<CurrencyRates> rates = new List<CurrencyRates>();

            Guid currencyBaseID = Database.context.Currencies.Where(s => s.Alpha3 == "KGS").Single().ID;

            DateTimeFormatInfo loDateFormatInfo = new DateTimeFormatInfo
            {
                DateSeparator = ".",
                ShortDatePattern = "dd.MM.yyyy"
            };

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo
            {
                CurrencyDecimalSeparator = ",",
                NumberDecimalSeparator = ","
            };

            XDocument xdoc = XDocument.Parse(xml);
            XElement root = xdoc.Root;

            // The root Date attribute, in dd.MM.yyyy form, is the first day of validity.
            DateTime rateDate = DateTime.Parse(root.Attribute("Date").Value, loDateFormatInfo);

            foreach (XElement el in root.Elements("Currency"))
            {
                CurrencyRates rate = new CurrencyRates();



                //validfor
                XElement validFor = el.Element("ValidFor");
                // ValidFor counts days after that date and is 0 when absent; both ends are
                // inclusive. Example: a rate dated day D with ValidFor 7 is used for any requested
                // date from D through D+7.
                int validDays = validFor == null ? 0 : Convert.ToInt32(validFor.Value, CultureInfo.InvariantCulture);
                DateTime rateEndDate = rateDate.AddDays(validDays);
                if (date < rateDate || date > rateEndDate) continue;

                //isocode
                XAttribute attr = el.Attribute("ISOCode");
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    string isoCode = attr.Value;
                    Currencies foreignCurrency = Database.context.Currencies.FirstOrDefault(s => s.Alpha3 == isoCode);
                    // Codes missing from Currencies are skipped instead of failing the whole
                    // import.
                    if (foreignCurrency == null) continue;
                    rate.CurrencyForeignID = foreignCurrency.ID;

                    XElement nominalElement = el.Element("Nominal");
                    XElement valueElement = el.Element("Value");

                    rate.ForeignQty = Convert.ToInt32(nominalElement.Value, CultureInfo.InvariantCulture);
                    rate.BaseQty = decimal.Parse(valueElement.Value, numberFormatInfo);

                    rate.CurrencyBaseID = currencyBaseID;
                    rate.IsManual = false;
                    rate.EventDate = date;
                    rate.ID = Guid.NewGuid();
                    rates.Add(rate);
                }
            }

            return rates;
        }

        /// <summary>
        /// Loads every stored rate and marks for deletion those with the same date and currency
        /// pair as any new rate. It submits the deletions and then inserts all the new rows. Both
        /// submits run inside one TransactionScope, so leaving without Complete, including through
        /// an exception, rolls both back. A failure is rethrown as a new Exception built from the
        /// original message.
        /// </summary>
        static void SaveToDB(List<CurrencyRates> webRates, DateTime date)
        {
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    List<CurrencyRates> dbRates = Database.context.CurrencyRates.ToList();

                    foreach (CurrencyRates rate in webRates)
                    {
                        CurrencyRates delRate =
                        dbRates.FirstOrDefault(s =>
                            s.EventDate == date
                            && rate.CurrencyForeignID == s.CurrencyForeignID
                            && rate.CurrencyBaseID == s.CurrencyBaseID);
                        if (delRate != null)
                        {
                            Database.context.CurrencyRates.DeleteOnSubmit(delRate);
                        }

                    }
                    // Deletions reach the database before the inserts are submitted.
                    Database.context.SubmitChanges();

                    Database.context.CurrencyRates.InsertAllOnSubmit(webRates);
                    Database.context.SubmitChanges();

                    trans.Complete();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + "?????");
                }
            }
        }

        static string GetXmlString(string url, IProxy proxy)
        {

            using (MyWebClient webClient = new MyWebClient())
            {

                // Only https URLs change the protocol setting.
                if (url.StartsWith("https"))
                {
                    try
                    {
                        // The setting is process-wide and applies to later connections as well.
                        // Where the framework lacks TLS 1.2 the assignment throws, and that is
                        // reported as a missing framework.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Net.Framework 4.5 is NOT INTALLED", e);
                    }
                }

                // Each download goes through the proxy the caller supplies.
                webClient.Proxy = proxy.GetWebProxy();
                return webClient.DownloadString(url);
            }
        }

        /// <summary>
        /// Gives each request a 60-second timeout, set in milliseconds (60000).
        /// </summary>
        class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                w.Timeout = (int)(TimeSpan.FromSeconds(60).TotalMilliseconds);
                return w;
            }
        }

    }
}
