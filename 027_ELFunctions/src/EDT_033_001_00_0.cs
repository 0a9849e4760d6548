/*
 * Flags every goods item in the customs declaration XML that has no GoodsTNVEDCode child. It
 * produces one critical result per such item, against box 50. The static properties supply the
 * check's identity, texts and severity, and Exec copies them onto each result through
 * SetDataFromFunction. Exec runs only when the DT_33_001_Enabled setting is on, and returns null
 * both when that setting is off and when no item lacks the code.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Core;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// ЭТД - декларация таможенная:
    /// Побочная функция
    /// Не заполнена графа 33 (код товара по ТН ВЭД).
    /// Код EDT.033.001.00.0
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_033_001_00_0
    {

        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_033_001_00_0;
            }
        }
        public static string Code
        {
            get
            {
                return "EDT.033.001.00.0";


            }
        }

        public static string Content
        {
            get
            {
                return "Г33. Не заполнена графа 33 (код товара по ТН ВЭД)";
            }

        }

        public static string Message
        {
            get
            {
                return "Не заполнена графа 33 (код товара по ТН ВЭД)";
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
        /// Each path step matches by local-name(), so any namespace or prefix on the ESADout
        /// elements is accepted. Only goods that are direct children of ESADout_CUGoodsShipment are
        /// examined.
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_33_001_Enabled)
                return null;

            var ls = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (ls != null)
            {
                List<ELFunctionResult> lsr = new List<ELFunctionResult>();
               
                while (ls.MoveNext())
                {
                     // Only the element's presence matters. An empty GoodsTNVEDCode element counts
                     // as filled and raises nothing here.
                     if (ls.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']") == null)
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        // GoodyNum and IsListGoodys read the iterator's current goods node, so
                        // they must be taken before the next MoveNext moves it on.
                        result.GoodyNum = ElUtils.GoodyNum(ls,"GoodsNumeric");
                        result.IsListGoodys = ElUtils.IsListGoodys(ls);
                        result.SetDataFromFunction(typeof(EDT_033_001_00_0));
                        result.Component = "";
                        result.Box = Box._50;
                        lsr.Add(result);
                    }
                }
                // An empty list becomes null, so a caller cannot tell a disabled check from a
                // clean document by the return value alone.
                if (lsr.Count > 0)
                    return lsr;
            }
            return null;
        }
    }
}
