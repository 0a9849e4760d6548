/*
 * Looks up each goods item's TN VED code in the sprTnved reference dictionary that is valid on the
 * declaration's execution date, and reports codes the lookup does not find. It produces one
 * critical result per item, against box 50. Exec first resolves the execution date, preferring the
 * filler's ExecutionDate over the root-level one, and returns null if neither exists or the text
 * does not parse. The dictionary is fetched on the first item that has a code and reused for the
 * rest, so a declaration without codes never loads it. Items with no code element are skipped
 * here. The check runs under the same DT_33_001_Enabled switch as EDT_033_001_00_0, which reports
 * those items.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// ЭТД - декларация таможенная:
    /// В поле кода ТН ВЭД значение должно соответствовать справочнику кодов ТН ВЭД.
    /// Код ошибки EDT.033.003.00.0
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_033_003_00_0
    {

        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_033_003_00_0;
            }
        }
        public static string Code
        {
            get
            {
                return "EDT.033.003.00.0";


            }
        }

        public static string Content
        {
            get
            {
                return "Гр 33. Код товара по ТН ВЭД (графа 33) не соответствует справочнику TNVED (или не действителен на дату оформления Декларации).";
            }

        }

        public static string Message
        {
            get
            {
                return "Код товара по ТН ВЭД (графа 33) не соответствует справочнику TNVED (или не действителен на дату оформления Декларации).";
            }

        }

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                //Обязательно 
                return ELCriticalLevel.Critical;
            }

        }

        public static string Element
        {
            get
            {
                //Обязательно
                return "";
            }
        }


        /// <summary>
        /// Проверка графы 33
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_33_001_Enabled)
                return null;

            //кэшируем справочник, чтобы не обращаться к базе десять тысяч раз
            BaseDictionary d = null;


            var n = doc.CreateNavigator();

            // MinValue is only an initial value: either TryParse below replaces it or Exec returns
            // before it is used.
            DateTime ExecutionDate = DateTime.MinValue;

            var d_doc = n.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']")
                        ?? n.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
            if (d_doc == null)
                return null;

            // DateTime.TryParse uses the current culture, so which date texts are accepted depends
            // on the machine's regional settings. An unreadable date disables the whole check for
            // this document.
            if (!DateTime.TryParse(d_doc.Value, out ExecutionDate))
                return null;

            var ls = n.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (ls != null)
            {
                List<ELFunctionResult> lsr = new List<ELFunctionResult>();

                while (ls.MoveNext())
                {
                    var n_GoodsTNVEDCode = ls.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");
                    if (n_GoodsTNVEDCode != null)
                    {
                        // d is local to this call, so each document loads the dictionary again for
                        // its own execution date.
                        if (d == null)
                        {
                            d = AppData.Dictionarys.GetDictionary(BaseDictionary.DictionaryNameSpr.sprTnved, ExecutionDate);
                        }

                        // Only a null record from the lookup counts as a failure. The element's
                        // raw text is what gets looked up.
                        if ((d as sprTnved).GetTnvedRecByCode(n_GoodsTNVEDCode.Value, true) == null)
                        {
                            ELFunctionResult result = new ELFunctionResult();
                            result.GoodyNum = ElUtils.GoodyNum(ls, "GoodsNumeric");
                            result.IsListGoodys = ElUtils.IsListGoodys(ls);
                            // Unlike the missing-code check, this result also carries the item's
                            // TN VED code, so the reported result shows the offending value.
                            result.TNVED = ElUtils.GetTNVED(ls);
                            result.SetDataFromFunction(typeof(EDT_033_003_00_0));
                            result.Component = "";
                            result.Box = Box._50;
                            lsr.Add(result);
                        }
                    }
                }
                if (lsr.Count > 0)
                    return lsr;
            }
            return null;
        }       

    }
}
