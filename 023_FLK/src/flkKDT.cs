/*
 * Checks customs value adjustment forms of two kinds, KDT and KDTKTS, and gathers warnings and
 * notices in the inherited Result list. Exec dispatches by runtime type: a KDT gets only the
 * customs representative check, while a KDTKTS gets the fee rate, proxy date, compilation date,
 * box 44 and box A checks in that order. Any other type raises an exception. Each check appends to
 * Result on its own, so one form can yield several entries. Rate and participant data come from
 * the shared Rates and Dictionarys lookups.
 */
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FLK
{
    class flkKDT:BrokerDataClasses.BaseFLK
    {
        /// <summary>
        /// Box 44 document codes exempt from the presentation-sign check in CheckG44, alongside any
        /// code starting with "07".
        /// </summary>
        private readonly string[] codes = new[] { "10011", "10012", "10013", "10014", "10015", "10017", "10018", "10020", "10041", "10042", "03031" };

        /// <summary>
        /// Конструктор
        /// </summary>
        public flkKDT()
            : base()
        {
            this.ID = 1;
        }

        /// <summary>
        /// Выполнить проверку
        /// </summary>
        /// <param name="obj">Обрабатываемый объект</param>
        public override List<BrokerDataClasses.FLKResult> Exec(object obj)
        {
            if (obj == null)
                throw new Exception("FLK.flkKDT.Exec: obj - не может быть null.");
            if (obj is KDT)
            {
                // Result is cleared only inside the supported branches; an unsupported type throws
                // before the list is touched.
                Result.Clear();
                var o = (KDT)obj;
                GTDCheckg54(o);
            }
            else if (obj is KDTKTS)
            {
                var flkgtd = new flkGTD();
                Result.Clear();
                CheckG47((KDTKTS)obj);
                GTDDates((KDTKTS)obj);
                Checkg54((KDTKTS)obj);
                CheckG44((KDTKTS)obj);
                CheckGA((KDTKTS)obj);
                // Only the date part of box A is compared with the transition date; on or after
                // it, the entries of the flkGTD instance created above are appended after this
                // checker's own.
                if (((KDTKTS)obj).gA.Date.Date >= TransitionPeriodProperty.TransitionPeriodDateDT_5_12_0.Date)
                {
                    foreach (var item in flkgtd.Result)
                    {
                        Result.Add(item);

                    }
                }
                
                return Result;
            }
            else
                throw new Exception(string.Format("FLK.flkGTD.Exec не поддерживает тип данных \"{0}\".", obj.GetType().FullName));

            return Result;
        }

        [FLKDescription("CheckG47", "Проверка на актуальность ставки сбора на дату а графе А", @"Ставка сбора не актуальна на дату в графе «А».")]
        private void CheckG47(KDTKTS gtd)
        {
            // Becomes false after the first fee rate mismatch, which stops rate checks for all
            // later goods items, so at most one rate notice is produced. Whether rates are
            // compared at all depends on the first item's SelectedSborMethod. The reduced-rate
            // test below still runs for every item.
            var allGoodProcessed = true;
            foreach (var goody in gtd.Goodys)
            {
                if (allGoodProcessed)
                {
                    if (gtd.Goodys[0].SelectedSborMethod == 1)
                    {
                        foreach (var s in goody.g47.List.Where(s => s.PaymentType == PaymentType.SborFee
                                                                     && s.ItemType == G47ItemType.Regular))
                        {
                            var tst = -1;
                            // Looks up the SborAutoIn rate for the box A date and this item's g33
                            // and g34 codes; the by-ref argument tst is not read afterwards.
                            var rr = Rates.SelectRate(RateType.SborAutoIn, goody.GoodyNum, goody.g33, gtd.gA.Date, Guid.Empty,
                                goody.g34.Code, ref tst, goody, "");
                            if (rr != null)
                            {
                                // A notice needs both a found rate and its currency in the
                                // currency dictionary; if either lookup fails, the row passes
                                // without a result.
                                var cur = ((sprCurrency)Dictionarys.GetDictionary(12)).GetCurrencyByID(rr.TaxCurrencyID);
                                if (cur != null)
                                {
                                    // Both the specific and the ad valorem part of the row must
                                    // equal the looked-up rate; a difference in either counts as
                                    // outdated. The break skips this item's remaining rows.
                                    if (s.SborDop != rr.TaxSpecific || s.SborOsn != rr.TaxAdvalor)
                                    {
                                        var sd = new FLKResult
                                        {
                                            Status = FLKStatus.Ignore,
                                            ErrorType = FLKErrorType.Info,
                                            Description = "Ставка сбора не актуальна на дату в графе «А».",
                                            PlaceLocation = PlaceLocation.Header,
                                            GraphName = ""
                                        };
                                        Result.Add(sd);
                                        allGoodProcessed = false;
                                        break;
                                    }
                                }
                            }
                        }
                        
                    }
                }

                // Independent of the rate check: when the form claims reduced rates, each goods
                // item whose code is not supported gets its own notice naming the item number.
                if (gtd.VTO_sign && !goody.IsSupportVTO())
                {
                    var used = new FLKResult
                    {
                        Status = FLKStatus.Ignore,
                        ErrorType = FLKErrorType.Info,
                        Description = "Внимание. Код ТН ВЭД не входит в список товаров, к которым применяются пониженные ставки пошлин. Товар " + goody.GoodyNum.ToString(),
                        PlaceLocation = PlaceLocation.Header,
                        GraphName = ""
                    };

                    Result.Add(used);
                }
            }
        }

        [FLKDescription("GTDDates", "Проверка даты подачи КДТ на соответствие диапазону начала и окончания действия даты доверенности", @"Графа 54. Дата подачи КДТ не соответствует диапазону начала и окончания действия даты доверенности.")]
        private void GTDDates(KDTKTS gtd)
        {
            // The check runs only when both proxy dates are set, since DateTime.MinValue marks an
            // unset date.
            if (gtd.g50_g54.AuthoritesDocumentDate != DateTime.MinValue &&
                gtd.g50_g54.AuthoritesDocumentComplationAuthorityDate != DateTime.MinValue)
            {
                // Days are compared inclusively and times are ignored. Example: with the proxy
                // starting on day 10 and ending on day 20, an execution date of day 20 passes and
                // day 21 adds the notice.
                if (gtd.g50_g54.AuthoritesDocumentDate.Date <= gtd.g50_g54.ExecutionDate.Date &&
                    gtd.g50_g54.ExecutionDate.Date <= gtd.g50_g54.AuthoritesDocumentComplationAuthorityDate.Date)
                {
                    return;
                }
                var err = new FLKResult
                {
                    Status = FLKStatus.Ignore,
                    ErrorType = FLKErrorType.Info,
                    Description =
                        string.Format(
                            "Графа 54. Дата подачи КДТ не соответствует диапазону начала и окончания действия даты доверенности."),
                    PlaceLocation = PlaceLocation.Header,
                    GraphName = "gA_g54"
                };
                Result.Add(err);
            }
        }

        [FLKDescription("CheckGA", "Проверка на актуальность КДТ", @"КДТ не актуальна, изменилась дата в графе ""А"" ДТ")]
        private void CheckGA(KDTKTS kdtkts)
        {
            // Without a linked DT there is nothing to compare, so no result is added.
            if (kdtkts.DT == null)
            {
                return;
            }
            // Only date parts are compared, so a change in the time of either box A alone leaves
            // the KDT current.
            if (kdtkts.gA.Date.Date != kdtkts.DT.gA.Date.Date)
            {
                var err = new FLKResult
                {
                    Status = FLKStatus.Warning,
                    ErrorType = FLKErrorType.Info,
                    Description = string.Format(@"КДТ не актуальна, изменилась дата в графе ""А"" ДТ"),
                    PlaceLocation = PlaceLocation.Header,
                    GraphName = "GA"
                };
                Result.Add(err);
            }
        }

        [FLKDescription("CheckG44", "Проверка на заполнение признака представления документа в графе 44", "Для товара {0} не заполнен \"Признак представления документа\" в графе 44")]
        private void CheckG44(KDTKTS gtd)
        {
            // The box 44 check applies only to forms whose box A date is on or after the fixed
            // cutoff in this condition.
            if (gtd.gA.Date.Date >= new DateTime(2015, 7, 1))
            {
                foreach (var goody in gtd.Goodys)
                {
                    // An item is reported once, however many rows fail. A row fails when its
                    // presentation sign is 0 and its code is present, not in codes and not
                    // starting with "07". Example: codes "10011" and "07011" pass, another code
                    // with sign 0 fails, and a null code is skipped.
                    if (goody.g44.List.Any(s => s.PriznacDocNum == 0 && s.DocumentCode != null && !codes.Contains(s.DocumentCode) && !s.DocumentCode.StartsWith("07")))
                    {
                        var err = new FLKResult
                            {
                                Status = FLKStatus.Warning,
                                ErrorType = FLKErrorType.Info,
                                Description = string.Format("Для товара {0} не заполнен \"Признак представления документа\" в графе 44", goody.GoodyNum),
                                PlaceLocation = PlaceLocation.Header,
                                GraphName = ""
                            };
                        Result.Add(err);
                    }
                }
            }
        }

        [FLKDescription("Checkg54", "Проверка на соответствие даты составления КДТ на системную дату", @"Графа 54. ""Дата составления КДТ"" не соответствует системной дате.")]
        private void Checkg54(KDTKTS o)
        {
            // Compared with the local clock's current date, so the same form can pass on one day
            // and fail on the next.
            if (o.g50_g54.ExecutionDate.Date != DateTime.Now.Date)
            {
                var err = new FLKResult
                {
                    Status = FLKStatus.Warning,
                    ErrorType = FLKErrorType.Info,
                    Description = string.Format(@"Графа 54. ""Дата составления КДТ"" не соответствует системной дате."),
                    PlaceLocation = PlaceLocation.Header,
                    GraphName = "Графа 55"
                };
                Result.Add(err);
            }
        }

        private void GTDCheckg54(KDT kdt)
        {
            // Without a certificate number, the representative is not checked at all.
            if (String.IsNullOrEmpty(kdt.g50_g54.CustomsRepresCertificateNumber))
            {
                return;
            }
            var vedDict = (sprParticipantsVED)Dictionarys.GetDictionary(20);

            // True when either the certificate BIN or the BIN inside the certificate ITN is empty.
            var vedErrNoBin = String.IsNullOrEmpty(kdt.g50_g54.CustomsRepresCertificateBIN) ||
                              String.IsNullOrEmpty(kdt.g50_g54.CustomsRepresCertificateITN.BIN);

            // A notice is raised when a BIN is missing, or when the participant dictionary is
            // loaded and no record has the same certificate number. If the dictionary lookup
            // returns null, only the BIN condition applies. The BIN and ITN wording is added to
            // the message only in the first case.
            if (vedErrNoBin ||
                (vedDict != null &&
                 vedDict.List.Cast<sprParticipantsVEDRec>()
                     .All(s => s.CertificateNumber != kdt.g50_g54.CustomsRepresCertificateNumber)))
            {
                var err = new FLKResult
                {
                    Status = FLKStatus.Warning,
                    ErrorType = FLKErrorType.Info,
                    Description =
                        string.Format(
                            "Графа 54.{0} Необходимо выбрать таможенного представителя из справочника ВЭД.",
                            (vedErrNoBin ? "Не заполнены БИН и ИТН." : "")),
                    PlaceLocation = PlaceLocation.Header,
                    GraphName = "Графа 55"
                };
                Result.Add(err);

            }
        }
    }
}
