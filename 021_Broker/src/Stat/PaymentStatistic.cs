/*
 * Builds statistics records from a customs declaration (GTD) or a transit declaration (TD) and
 * hands them to a StatCollector. The collector is given the SQL connection and web proxy supplied
 * at construction. SaveDT flattens the declarant blocks, payment lines, grouped g47 payments, g48
 * documents and a count of goods-description lines into a DTData. SaveTD fills a smaller TDData
 * with no payment lines. Send asks a collector to push the saved data to the statistics service.
 * Each public method builds its own collector and turns any exception into a false result instead
 * of throwing.
 */
using BrokerDataClasses;
using Sector.Account;
using Sector.Core;
using Stat.Contract;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Broker.Stat
{
    using GTD = BrokerDataClasses.GTD;

    public class PaymentStatistic
    {
        /// <summary>
        /// Passed unchanged to every StatCollector created here; this class never opens, closes or
        /// disposes it, and neither does it for conn below.
        /// </summary>
        private IWebProxy proxy;

        private SqlConnection conn;

        public PaymentStatistic(IWebProxy proxy, SqlConnection conn)
        {
            this.proxy = proxy;
            this.conn = conn;
        }

        /// <summary>
        /// Copies identity and address text from a declarant into a DeclarantInfo. A null Address
        /// gives an empty Address string and leaves Contacts unset, and a null declarant throws,
        /// which the Save methods turn into false.
        /// </summary>
        private DeclarantInfo GetDecl(Declarant d)
        {
            var declInfo = new DeclarantInfo
            {
                IIN = d.BIN,
                Name = d.OrganizationName,
                Address = d.Address == null ? string.Empty : d.Address.StringValue,
            };

            if (d.Address != null && d.Address.Contacts != null)
            {
                {

                    declInfo.Contacts = new ContactsInfo
                    {
                        ContactEmailsStr = d.Address.Contacts.ContactEmailsStr,
                        ContactFax = d.Address.Contacts.ContactFax,
                        ContactTelex = d.Address.Contacts.ContactTelex,
                        ContactPhonesStr = d.Address.Contacts.ContactPhonesStr
                    };
                }
            }

            return declInfo;
        }

        /// <summary>
        /// Returns the collector's IsSuccess flag. Any exception on the way, such as a null block
        /// inside gtd, is caught and yields false, so callers cannot tell a data error from a
        /// storage failure.
        /// </summary>
        public bool SaveDT(GTD gtd, string haspKey)
        {
            try
            {
                var dtInfo = new global::Stat.Service.DTInfo
                {
                    NumID = gtd.NumID,
                    KeyNo = haspKey
                };

                // Both blocks have their StringValue recalculated before it is read: g14's address
                // through GetDecl(gtd.g14) and g50_g54 at the G54 assignment below.
                gtd.g14.Address.ReCalcStringValue();
                gtd.g50_g54.ReCalcStringValue();

                // GTDDate records the moment of saving (DateTime.Now), not a date taken from the
                // declaration.
                var dt = new DTData
                {
                    IsVTO = gtd.VTO_sign,
                    CountGoody = gtd.CountGoody,
                    Dir = gtd.Direction,
                    Proc = gtd.Proc,
                    G2 = GetDecl(gtd.g2),
                    G8 = GetDecl(gtd.g8),
                    G9 = GetDecl(gtd.g9),
                    G14 = GetDecl(gtd.g14),
                    GTDDate = DateTime.Now,
                    TotalCustomCost = gtd.TotalCustomsCost,
                    TotalWeightNetto = gtd.TotalWeightNetto
                };

                // One GBItemInfo per gB entry, copied in order without grouping.
                foreach (var p in gtd.gB.FullList)
                {
                    dt.GBItems.Add(new GBItemInfo
                    {
                        PaymentAmount = p.PaymentAmount,
                        PaymentModeCode = p.PaymentModeCode,
                        PaymentWayCode = p.PaymentWayCode
                    });
                }

                // Flattens the g47 payment rows of every goods item into one list.
                var g47items = gtd.Goodys.Select(e => e.g47)
                    .SelectMany(e => e.List).ToList();

                // Rows are grouped by the anonymous key (PaymentType as int, PaymentModeCode,
                // PaymentCode), which compares by value, and their amounts are summed. For
                // example, two goods each carrying type 1, mode "A", code "X" with amounts 100 and
                // 50 become one G47Info of 150.
                var g47Groups = g47items.Select(p => new
                {
                    p,
                    k = new { PaymentType = (int)p.PaymentType, p.PaymentModeCode, p.PaymentCode }
                })
                    .GroupBy(a => a.k, a => a.p)
                    .Select(g => new G47Info
                    {
                        PaymentType = g.Key.PaymentType,
                        PaymentCode = g.Key.PaymentCode,
                        PaymentModeCode = g.Key.PaymentModeCode,
                        PaymentAmount = g.Sum(c => c.PaymentAmount),
                        RateDisplayed = string.Empty
                    });

                // The grouping query is lazy and is evaluated here, while adding.
                foreach (var g47 in g47Groups)
                {
                    dt.G47Items.Add(g47);
                }

                // g48 is optional; when it is null, G48Items keeps whatever DTData starts with.
                if (gtd.g48 != null)
                {
                    foreach (var g48 in gtd.g48.List)
                    {
                        dt.G48Items.Add(new G48Info
                        {
                            DateDoc = g48.DateDoc,
                            DateUpl = g48.DateUpl,
                            NumDoc = g48.NumDoc,
                            VidPl = g48.VidPl
                        });
                    }
                }

                dt.GoodyCount = gtd.GoodyCount;

                dt.G54 = gtd.g50_g54.StringValue;

                var list = gtd.Goodys.Select(e => e.g31.GoodsGroupDescription.GoodsDescription)
                .Where(e => !string.IsNullOrEmpty(e))
                .ToList();

                // Counts lines in each non-empty description by splitting on '\n'. "A\nB" counts
                // 2, and a trailing newline adds one more, empty piece.
                int g31LinesCount = list.Sum(e => e.Split(new char[] { '\n' }).Length);

                // Adds the number of entries in each goods item's description list. For example,
                // descriptions "A\nB" and "C" with lists of 3 and 0 entries give 2 + 1 + 3 = 6.
                int lines = gtd.Goodys.Sum(e => e.g31.GoodsGroupDescription.List.Count);

                g31LinesCount += lines;

                dt.G31LinesCount = g31LinesCount;

                var cl = new global::Stat.Client.StatCollector
                {
                    Connection = conn,
                    Proxy = proxy
                };

                global::Stat.Client.SaveResult res = cl.SaveStatDT(dtInfo, dt);

                return res.IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same contract as SaveDT, for a transit declaration. gtd.g22 must actually be a
        /// Transit.Money, otherwise the cast throws and the method returns false. The login comes
        /// from AppData.UserName.
        /// </summary>
        public bool SaveTD(BrokerDataClasses.Transit.TD gtd, string haspKey)
        {
            try
            {
                var dtInfo = new global::Stat.Service.DTInfo
                {
                    NumID = gtd.NumID,
                    KeyNo = haspKey
                };

                // The declarer address is recalculated before GetDecl reads it for G14.
                gtd.g50.Declarer.Address.ReCalcStringValue();

                var dt = new TDData
                {
                    CountGoody = gtd.CountGoody,
                    Dir = gtd.Direction,
                    RegimeFeature = gtd.Regime.Feature,
                    G2 = GetDecl(gtd.g2),
                    G8 = GetDecl(gtd.g8),
                    G14 = GetDecl(gtd.g50.Declarer),
                    GTDDate = DateTime.Now,
                    TotalInvoiceCost = ((BrokerDataClasses.Transit.Money)gtd.g22).Count,
                    TotalWeightBrutto = gtd.SumG35,
                    CustomsPost = gtd.gA.TO,
                    g50FillerFIO = gtd.g50.FillerFIO,
                    GoodyCount = gtd.GoodyCount,
                    UserLogin = AppData.UserName
                };

                dt.GoodyCount = gtd.GoodyCount;

                var cl = new global::Stat.Client.StatCollector
                {
                    Connection = conn,
                    Proxy = proxy
                };

                global::Stat.Client.SaveResult res = cl.SaveStatTD(dtInfo, dt);

                return res.IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Has the collector send saved statistics to the service address. It returns the service's
        /// IsSuccess, or false on any exception.
        /// </summary>
        public bool Send()
        {
            try
            {
                var cl = new global::Stat.Client.StatCollector
                {
                    Connection = conn,
                    Proxy = proxy
                };

                string url = "https://collector.example/StatService.svc";
                global::Stat.Service.SendResult res = cl.SendStat(url);

                return res.IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task SaveAndSendDTAsync(GTD gtd, string haspKey)
        {
            return Task.CompletedTask;
        }

        public Task SaveAndSendTDAsync(BrokerDataClasses.Transit.TD td, string haspKey)
        {
            return Task.CompletedTask;
        }
    }
}
