/*
 * One box 43 rule. When DT_43_004_Enabled is on and ElUtils.IsGratisDeal returns true, every goods
 * item whose CustomsCostCorrectMethod is exactly 1 is reported. The item's goods number is written
 * into the message. An item is skipped when CustomsProcedure is ЭК and the item's CustomsCost is
 * missing or written as 0 or 0.00. Exec returns null when nothing is reported, never an empty
 * list.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Проверка графы 43. Не заполнен первый подраздел
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_G43_1
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_G43_1; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "G43_1"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Г43. Не верно заполнен первый подраздел графы 43"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return " Метод определения таможенной стоимости (графа 43) заполнен некорректно (должен быть указан метод определения таможенной стоимости отличный от 1-го), товар № {0}"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return ""; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //если параметр выключает данное правило то не будем проверять правило
            if (!LocalFLKConfig.DT_43_004_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();
            // Read once at document level; it matters only for the per-item skip below.
            XPathNavigator CPnode = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsProcedure']");

            if (ElUtils.IsGratisDeal(nav))
            {
                XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

                if (nextXPathIterator != null)
                {
                    List<ELFunctionResult> f = new List<ELFunctionResult>();

                    while (nextXPathIterator.MoveNext())
                    {
                        XPathNavigator node = nextXPathIterator.Current.SelectSingleNode("./*[local-name()='CustomsCostCorrectMethod']");
                        XPathNavigator node_CustomsCost = nextXPathIterator.Current.SelectSingleNode("./*[local-name()='CustomsCost']");

                        // The zero test compares text, so only the exact strings 0 and 0.00 count.
                        // Values such as 0.000 or 00 are not skipped and go on to the method
                        // check.
                        if (CPnode != null && CPnode.Value == "ЭК" && (node_CustomsCost == null || node_CustomsCost.Value == "0" || node_CustomsCost.Value == "0.00")) continue;

                        // An item without the method element, or with any other value, is not
                        // reported.
                        if (node != null && node.Value == "1")
                        {
                            ELFunctionResult result = new ELFunctionResult();

                            result.GoodyNum = ElUtils.GoodyNum(nextXPathIterator, "GoodsNumeric");
                            result.IsListGoodys = ElUtils.IsListGoodys(nextXPathIterator);
                            result.TNVED = ElUtils.GetTNVED(nextXPathIterator);
                            result.SetDataFromFunction(typeof(EDT_G43_1));
                            result.Component = "";
                            // Message holds a {0} placeholder, which here receives the value from
                            // GoodyNum for the current item.
                            result.Message = string.Format(EDT_G43_1.Message, result.GoodyNum);
                            result.Box = Box.box_43;

                            f.Add(result);
                        }
                    }
                    // An empty list falls through to the null return, so callers see null both
                    // when the rule is off and when every item passes.
                    if (f.Count > 0) return f;
                }
            }
            return null;
        }
    }
}
