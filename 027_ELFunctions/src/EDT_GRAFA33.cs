/*
 * Runs two per-goods checks on commodity codes (GoodsTNVEDCode) in box 33. It first reads the
 * declaration's execution date and uses it both to fetch a euro rate and to pick the code
 * dictionary version. It then walks every goods item: list goods (classification code 2) are
 * skipped entirely. A code missing from the dictionary is reported with the goods number and code.
 * For six specific codes, the customs cost per unit of gross weight divided by the euro rate is
 * compared with 1.8. One goods item can add two results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Core;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;
using CurrencyRate = BrokerDataClasses.CurrencyRate;

namespace ELFunctions
{
    [ELFunctionAttribute()]
    public static class EDT_GRAFA33
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_GRAFA33;
            }
        }
        public static string Code
        {
            get
            {
                return "EDT_GRAFA33";
            }
        }

        public static string Content
        {
            get
            {
                return "Код ТНВЭД не соответствует таможенной стоимости";
            }
        }

        public static string Message
        {
            get
            {
                return "Возможные сообщения:\r\n" +
                        "Код ТНВЭД не соответствует таможенной стоимости\r\n" +
                        "Товар №{0} код ТНВЭД {1} отсутствует в справочнике";
            }
        }

        public static BrokerDataClasses.ELCriticalLevel CriticalLevel
        {
            get
            {
                return BrokerDataClasses.ELCriticalLevel.clSoft;
            }
        }

        public static string Element
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Проверяет наличие кода ТН ВЭД в справочнике и, для кодов 9403500001, 9403601001, 9403609001
        /// и 9403500009, 9403601009, 9403609009, соотношение таможенной стоимости
        /// к весу брутто в евро (порог 1,8 EUR)
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_33_002_Enabled)
                return null;

            List<ELFunctionResult> retVal = new List<ELFunctionResult>();

            // пробуем найти курс евро
            XPathNavigator nav = doc.CreateNavigator();
            DateTime dt;
            XPathNavigator ExecutionDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']");
            if (ExecutionDate == null)
                ExecutionDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
            // A missing or unparsable execution date makes the whole check return null before any
            // goods are examined. That skip also suppresses the dictionary lookup.
            if (ExecutionDate == null)
                return null;
            if (!DateTime.TryParse(ExecutionDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out dt))
                return null;

            // The rate is fetched once before the loop and reused for every goods item. It is only
            // needed for the weight ratio further down.
            decimal rtEuro = CurrencyRate.GetCurrencyRate("398", "EUR", dt).Rate;

            XPathNodeIterator goodyIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (goodyIterator != null)
            {
                while (goodyIterator.MoveNext())
                {

                    // проверим на валидность - если товар списочный, значит эти проверки тут не нужны - выходим
                    XPathNavigator navG33 = null;
                    // Classification code 2 marks list goods. They get neither the dictionary
                    // check nor the weight check.
                    XPathNavigator gd = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsClassificationCode']");
                    if (gd != null && gd.Value == "2")
                        continue;

                    navG33 = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");
                    // The dictionary part is gated by DT_33_001_Enabled, separately from the
                    // DT_33_002 flag that enables Exec as a whole. When only DT_33_002 is on, only
                    // the weight check runs.
                    if (BrokerDataClasses.LocalFLKConfig.DT_33_001_Enabled && navG33 != null)
                    {
                        // The dictionary is requested for the execution date, so a code valid on a
                        // different date may still be reported. If the `as` cast yields null, the
                        // dictionary check is silently skipped.
                        var tnvedDict = AppData.Dictionarys.GetDictionary(BrokerDataClasses.SprCode.sprTnved, dt) as BrokerDataClasses.Spr.sprTnved;
                        if (tnvedDict != null)
                        {
                            var gisDyTnvedRow = tnvedDict.GetTnvedRecByCode(navG33.Value);

                            if (gisDyTnvedRow == null)
                            {
                                ELFunctionResult resultClass = new ELFunctionResult()
                                {
                                    GoodyNum = ElUtils.GoodyNum(goodyIterator),
                                    IsListGoodys = ElUtils.IsListGoodys(goodyIterator),
                                    TNVED = navG33.Value
                                };
                                resultClass.SetDataFromFunction(typeof(EDT_GRAFA33));
                                // The per-result Message replaces the generic text with the
                                // concrete goods number and code. For example, goods 3 with code
                                // 1234567890 gives "Товар №3 код ТНВЭД 1234567890 отсутствует в
                                // справочнике".
                                resultClass.Message = string.Format("Товар №{0} код ТНВЭД {1} отсутствует в справочнике", resultClass.GoodyNum, resultClass.TNVED);
                                resultClass.Component = "";
                                resultClass.Box = BrokerDataClasses.Box.Box_33;
                                retVal.Add(resultClass);
                            }
                        }
                    }

                    if (navG33 == null)
                        continue;

                    bool HeavyB = false;
                    bool LightB = false;
                    // HeavyB codes end in 1 and fail when the ratio is above 1.8. LightB codes end
                    // in 9 and fail when it is below 1.8. Exactly one of the two can be true for a
                    // given code.
                    HeavyB = new string[] { "9403500001", "9403601001", "9403609001" }.Any(s => s == navG33.Value);
                    LightB = new string[] { "9403500009", "9403601009", "9403609009" }.Any(s => s == navG33.Value);

                    // если код не из проверяемых - пропускаем
                    if (!(navG33.Value != null && (HeavyB || LightB)))
                        continue;

                    // нужны стоимость и вес брутто для вычисления
                    XPathNavigator navG12 = goodyIterator.Current.SelectSingleNode("./*[local-name()='CustomsCost']");
                    XPathNavigator navG35 = goodyIterator.Current.SelectSingleNode("./*[local-name()='GrossWeightQuantity']");
                    decimal g12 = 0;
                    decimal g35 = 0;
                    // If CustomsCost or GrossWeightQuantity is absent, both values stay 0. Because
                    // weight 0 is treated as an error below, a checked code with no weight is
                    // always reported.
                    if (navG12 != null && navG35 != null)
                    {
                        try
                        {
                            // A failed TryParse sets its out value to 0. An unparsable gross
                            // weight therefore also ends up reported as an error.
                            decimal.TryParse(navG12.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat, out g12);
                            decimal.TryParse(navG35.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat, out g35);
                        }
                        catch (System.Exception ex)
                        {
                            continue;
                        }
                    }

                    if (HeavyB == false && LightB == false)
                        continue;

                    // стоимость / вес брутто / курс евро сравнивается с порогом 1,8 EUR
                    bool bTNVEDError = false;

                    // если деление на 0 - то вес 0 - ошибка
                    if (g35 == 0)
                        bTNVEDError = true;
                    else
                    {
                        // Example: cost 3600, weight 1000 and rate 2 give (3600 / 1000) / 2 = 1.8.
                        // Both comparisons are strict, so exactly 1.8 passes for heavy and light
                        // codes alike.
                        decimal decD = ((g12 / g35) / rtEuro);
                        // With cost 5000, weight 1000 and rate 2, decD is 2.5: a HeavyB code is
                        // flagged and a LightB code is not. With cost 2000, decD is 1.0: only a
                        // LightB code is flagged.
                        if (HeavyB && new decimal(1.8) < decD)
                            bTNVEDError = true;
                        else if (LightB && new decimal(1.8) > decD)
                            bTNVEDError = true;
                    }

                    // если нет ошибки - выходим
                    if (!bTNVEDError)
                        continue;

                    // The weight result carries its own message, distinct from both texts in the
                    // Message property.
                    ELFunctionResult weightResult = new ELFunctionResult() { GoodyNum = ElUtils.GoodyNum(goodyIterator), IsListGoodys = ElUtils.IsListGoodys(goodyIterator), TNVED = navG33.Value };
                    weightResult.SetDataFromFunction(typeof(EDT_GRAFA33));
                    weightResult.Message = "Вес брутто не соответствует описанию кода ТН ВЭД. Проверьте правильность выбора кода";
                    weightResult.Component = "";
                    weightResult.Box = BrokerDataClasses.Box.Box_33;
                    retVal.Add(weightResult);
                }
            }
            // An empty list means the date parsed but nothing was flagged. Null is returned only
            // for a disabled flag or an unusable execution date.
            return retVal;
        }
    }
}
