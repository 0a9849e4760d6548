/*
 * One rule that runs only when ElUtils.IsGratisDeal returns true for the declaration, and then
 * reports nonzero amounts in box 22 and box 42. The shipment's TotalInvoiceAmount is checked once
 * when DT_22_001_Enabled is on. Each goods item's InvoicedCost is checked when DT_42_001_Enabled
 * is on. Both parts add to one result list under the same Code, and each result replaces the class
 * Message with its own text. A list is always returned, empty when the deal test fails or no
 * amount is filled.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Core;

namespace ELFunctions
{
    /// <summary>
    /// Метод позволяет проверить значения полей заполнения
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_024_22_42
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_024_22_42; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.024.22.24"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "При характере сделки 082 (графа 24), графа 22 и 42 не заполняются"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message
        {
            get
            {
                // The class-level text lists both possible messages; each result overwrites it
                // with the one message that applies.
                return "Возможные сообщения:\r\n" +
                        "При характере сделки 082 (графа 24), графа 22 не заполняется\r\n" +
                        "При характере сделки 082 (графа 24), графа 42 не заполняется";
            }
        }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUMainContractTerms/DealNatureCode"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // The list is created before any test, so Exec returns an empty list, never null.
            List<ELFunctionResult> resList = new List<ELFunctionResult>();
            XPathNavigator nav = doc.CreateNavigator();
            if (ElUtils.IsGratisDeal(nav))
            {
                //22.	При характере сделки 082 (графа 24), графа 22 не заполняется
                //проверяем графу 22
                if (LocalFLKConfig.DT_22_001_Enabled)
                {
                    XPathNavigator node_22 = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='TotalInvoiceAmount']");
                    //проверяем что она заполнена
                    if (node_22 != null && !string.IsNullOrEmpty(node_22.Value))
                    {
                        decimal val;
                        // An amount that decimal.TryParse rejects leaves val at zero, so it is
                        // treated like an unfilled field and is not reported. Example: "0" and
                        // "abc" both pass, while "150" gives one box 22 error.
                        decimal.TryParse(node_22.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out val);

                        //проверяем не заполнено ли нулем
                        if (val != decimal.Zero)
                        {
                            ELFunctionResult result = new ELFunctionResult();

                            result.SetDataFromFunction(typeof(EDT_024_22_42));
                            result.Component = "";
                            result.Message = @"При характере сделки 082 (графа 24), графа 22 не заполняется";
                            result.IsListGoodys = false;
                            result.Box = Box.box_22;
                            resList.Add(result);
                        }
                    }

                }

                //42.	При характере сделки 082 (графа 24), графа 42 не заполняется
                //проверяем графу 42
                if (LocalFLKConfig.DT_42_001_Enabled)
                {
                    // Each goods item is tested separately and can add its own box 42 error
                    // carrying its goods number and TNVED.
                    XPathNodeIterator it = nav.Select(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

                    while (it.MoveNext())
                    {
                        if (it.Current != null)
                        {
                            XPathNavigator node_42 = it.Current.SelectSingleNode("./*[local-name()='InvoicedCost']");

                            // Starting at zero makes a missing, empty or unparseable InvoicedCost
                            // count as not filled.
                            decimal val42 = 0;
                            if (node_42 != null && !string.IsNullOrEmpty(node_42.Value))
                            {
                                decimal.TryParse(node_42.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out val42);
                            }

                            //проверяем не заполнено ли нулем
                            if (val42 != decimal.Zero)
                            {
                                ELFunctionResult result = new ELFunctionResult();

                                result.SetDataFromFunction(typeof(EDT_024_22_42));
                                // IsListGoodys, GoodyNum and TNVED come from the goods iterator,
                                // so the error points at the current item.
                                result.IsListGoodys = ElUtils.IsListGoodys(it);
                                result.GoodyNum = ElUtils.GoodyNum(it, "GoodsNumeric");
                                result.TNVED = ElUtils.GetTNVED(it);
                                result.Component = "";
                                result.Message = @"При характере сделки 082 (графа 24), графа 42 не заполняется";
                                result.Box = Box.box_42;
                                resList.Add(result);
                            }
                        }
                    }
                }

            }


            return resList;
        }
    }

}
