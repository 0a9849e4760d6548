/*
 * One box 32 rule. If DT_32_001_Enabled is on, the rule reads the first TransportModeCode found
 * under departure/arrival transport and the first found under border transport. When both equal
 * 50, every goods item whose GoodFeatures is not exactly МПО is reported. Exec returns null when
 * the rule is off, when either mode code is missing, when either differs from 50, or when no item
 * fails.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Проверка графы 32. МПО
    /// </summary>
    [ELFunctionAttribute]
    public static class G32
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_G32; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "G32"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка графы 32. Графа заполнена не верно"; } }

        public static string Message { get { return "Не верно заполнен второй подраздел графы 32 ( должно быть указано МПО )"; } }

        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        public static string Element { get { return "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/GoodFeatures"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //если параметр выключает данное правило то не будем проверять правило
            if (!LocalFLKConfig.DT_32_001_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();

            XPathNavigator node_0 = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ESADout_CUDepartureArrivalTransport']/*[local-name()='TransportModeCode']");
            XPathNavigator node_1 = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ESADout_CUBorderTransport']/*[local-name()='TransportModeCode']");
            // A missing mode code on either side skips the rule entirely instead of counting as a
            // mismatch.
            if (node_1 == null || node_0 == null) return null;

            // Both codes must be 50. Example: 50 and 40 give null without looking at any goods
            // item.
            if (node_1.Value == "50" && node_0.Value == "50")
            {
                XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

                if (nextXPathIterator != null)
                {
                    List<ELFunctionResult> f = new List<ELFunctionResult>();

                    while (nextXPathIterator.MoveNext())
                    {
                        XPathNavigator node = nextXPathIterator.Current.SelectSingleNode("./*[local-name()='GoodFeatures']");

                        // The comparison is exact, so a missing element, an empty value or
                        // surrounding spaces all produce an error for that item.
                        if ((node == null) || (node.Value != "МПО"))
                        {
                            ELFunctionResult result = new ELFunctionResult();

                            // Each result carries the item's goods number and list flag. No TNVED
                            // is set, and the class Message is used unchanged.
                            result.GoodyNum = ElUtils.GoodyNum(nextXPathIterator, "GoodsNumeric");
                            result.IsListGoodys = ElUtils.IsListGoodys(nextXPathIterator);
                            result.SetDataFromFunction(typeof(G32));
                            result.Component = "";
                            result.Box = Box.box_32;

                            f.Add(result);
                        }
                    }
                    // An empty list is turned into null.
                    if (f.Count > 0) return f;
                }
            }
            return null;
        }
    }
}
