/*
 * Four form-level checks on the customs declaration XML. Each is a static class whose Exec takes
 * an XPathDocument and returns ELFunctionResult entries. The first two read the trade-country code
 * under the main contract terms. One reports that code as missing unless the customs mode code is
 * 77 or every goods item carries one of two listed commodity codes. The other looks the code up in
 * a country dictionary chosen by the declaration's execution date. The last two walk every
 * consignment and require each TransportMeans row that names an active transport to be matched by
 * a separate row for that transport, one for departure/arrival transport and one for border
 * transport. Exec returns null when a check is switched off or does not apply, and otherwise a
 * list that is empty when no fault is found.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Core;

namespace ELFunctions
{
    /// <summary>
    /// Метод позволяет проверить поле графы 11 на заполнение
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_011_001_00_0
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_011_001_00_0; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.011.001.00.0"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверяется на заполнение (графа 11). Проверка не выполняется при декларировании наличной валюты, перемещаемой в связи с реализацией товаров на бортах воздушных судов, а также на ж/д и иных видах транспорта (выручки и разменной валюты в виде банкнот и монет) и когда CustomsModeCode = 77."; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Не заполнена графа 11 (код торгующей страны)"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return @"ESADout_CU:ESADout_CUGoodsShipment -> ESADout_CU:ESADout_CUMainContractTerms -> catESAD_cu:TradeCountryCode"; } }


        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //конфиг важнее справочника
            if (!BrokerDataClasses.LocalFLKConfig.DT_11_002_Enabled) return null;
            // The configuration switch has already been checked, so the document is read only when
            // the rule is enabled.
            XPathNavigator nav = doc.CreateNavigator();
            // Elements are matched by local-name(), so the paths work whatever namespace prefixes
            // the document uses.
            XPathNavigator node_CustomsMode = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsModeCode']");
            //если код режима определен и равен 77, то пропускаем данное правило
            if (node_CustomsMode != null && node_CustomsMode.Value == "77")
            {
                // The return comes before the country is read, so mode 77 skips the rule even when
                // the trade country is empty.
                return null;
            }
            // SelectSingleNode takes the first matching TradeCountryCode and yields null when the
            // element is absent.
            XPathNavigator node = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='TradeCountryCode']");
            // v starts true, meaning the country is missing. It turns false only for a present,
            // non-empty value, and then the method returns null at once, so v is true on every
            // later path.
            bool v = true;
            if (node != null && !string.IsNullOrEmpty(node.Value)) v = false;
            if (!v) return null;
            // f records whether at least one goods item needs the check. It stays false for a
            // declaration with no goods items, and such a declaration gets an empty list.
            bool f = false;
            // Every goods item of the shipment is scanned, and the scan can stop early at the
            // first item that is not exempt.
            XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (nextXPathIterator != null)
            {
                //если только 1 товар и он внутри этого списка то мы пропускаем проверку
                //первоначальное условие 09 20 2018 если не хотя бы 1 отличный от данных то тогда запускаем проверку
                //уточнение 02 10 2018 запускаем проверку если не все товары из списка
                while (nextXPathIterator.MoveNext())
                {
                    // An item without GoodsTNVEDCode neither sets f nor stops the loop, so it is
                    // treated like an exempt item.
                    XPathNavigator node_GoodsTNVED = nextXPathIterator.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");

                    if (node_GoodsTNVED != null)
                    {
                        // The first item whose code is neither listed value sets f and ends the
                        // scan. Example: items coded 4907003000, 7118900000 and 1234567890 give f
                        // = true at the third item. Items coded only with the two listed values
                        // leave f false, and no error is reported.
                        if (node_GoodsTNVED.Value != "4907003000" && node_GoodsTNVED.Value != "7118900000")
                        {
                            f = true;
                            break;
                        }
                    }
                }
            }
            // This list is created only after the country is known to be missing, so an empty list
            // here means all items were exempt.
            List<ELFunctionResult> resList = new List<ELFunctionResult>();
            // Because v is already true here, f alone decides whether the single error is added.
            if (f && v)
            {
                // One document-level result: it is filled from this class's type, then tied to box
                // 11 with no component and no goods item.
                ELFunctionResult result = new ELFunctionResult();
                result.SetDataFromFunction(typeof(EDT_011_001_00_0));
                result.Component = "";
                result.IsListGoodys = false;
                result.Box = Box.box_11;
                resList.Add(result);
            }
            // The list holds at most one result.
            return resList;
        }
    }


    /// <summary>
    /// Проверка на соответствие значениям согласно классификатору стран мира
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_011_004_00_0
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_011_004_00_0; } }
        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.011.004.00.0"; } }
        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Графа 11. Если заполнено и отлично от 00 и EU, проверяется по справочнику Классификатор стран мира"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Код торгующей страны (графа 11) не найден в НСИ"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return @"ESADout_CU:ESADout_CUGoodsShipment -> ESADout_CU:ESADout_CUMainContractTerms -> catESAD_cu:TradeCountryCode"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //конфиг важнее справочника
            if (!BrokerDataClasses.LocalFLKConfig.DT_11_001_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();
            // Same TradeCountryCode as the previous rule. This rule validates only a value that is
            // present; a missing one is left to the other rule.
            XPathNavigator node = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='TradeCountryCode']");

            // The execution date is taken from the filler-person block first and from the document
            // root when that block lacks it. The date selects which dictionary version the code is
            // checked against.
            XPathNavigator node_DateFLK = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']");
            if (node_DateFLK == null) node_DateFLK = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
            // DateFLK stays DateTime.MinValue when no date element exists. TryParse also leaves
            // MinValue on an unparseable date, so the dictionary is then requested with MinValue.
            DateTime DateFLK = DateTime.MinValue;

            // Assigned in both branches of the lookup below; every other path returns before it is
            // read.
            bool FindInDic;
            if (node_DateFLK != null)
            {
                // The date is parsed with the shared FormatInfo date format, and the success flag
                // is ignored.
                DateTime.TryParse(node_DateFLK.Value, FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out DateFLK);
            }

            // Empty, missing, 00 and EU values are never looked up and lead to null. Only other
            // codes can produce an error.
            if ((node != null) && (!string.IsNullOrEmpty(node.Value)) && node.Value != "00" && node.Value != "EU")
            {
                //ищем в справочнике
                sprCountry dic = (sprCountry)BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DateFLK);

                // A null from GetCountryByCodeLat2 means the code is not in the dictionary for
                // DateFLK. Such a code yields one box 11 error.
                if (dic.GetCountryByCodeLat2(node.Value) != null)
                {
                    FindInDic = true;
                }
                else
                {
                    FindInDic = false;
                }
            }
            else
            {
                // No list is built in this branch, so callers get null rather than an empty list.
                return null;
            }

            // Reached only after a lookup; the list stays empty when the code was found.
            List<ELFunctionResult> resList = new List<ELFunctionResult>();
            if (!FindInDic)
            {
                ELFunctionResult result = new ELFunctionResult();
                // The result is tied to this class and to box 11 at document level, with no goods
                // number.
                result.SetDataFromFunction(typeof(EDT_011_004_00_0));
                result.Component = "";
                result.IsListGoodys = false;
                result.Box = Box.box_11;
                resList.Add(result);
            }
            return resList;
        }
    }


    /// <summary>
    /// ИД 18. Проверка графы 18. Дата, время и место убытия
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_018_999_99_9
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_018_999_99_9; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.018.999.99.9"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка графы 18. Проверяется правильность заполнения номера ТС и номера прицепа"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Незаполнена информация об активном транспортном средстве в отдельной строке"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADout_CUDepartureArrivalTransport"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Each ESADout_CUConsigment is checked on its own, against its TransportMeans rows
            // under departure/arrival transport.
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']");

            // This rule has no configuration switch; the list is returned even when empty, so Exec
            // never returns null.
            List<ELFunctionResult> f = new List<ELFunctionResult>();

            if (nextXPathIterator != null)
            {
                // The buffer is shared by all consignments. It is cleared before each
                // consignment's rows are read, so rows of one consignment never match rows of
                // another.
                List<string[]> transportmeans = new List<string[]>(); ;
                while (nextXPathIterator.MoveNext())
                {
                    XPathNodeIterator nextXPathIterator2 = nextXPathIterator.Current.Select("./*[local-name()='ESADout_CUDepartureArrivalTransport']/*[local-name()='TransportMeans']");

                    if (nextXPathIterator2 != null)
                    {
                        transportmeans.Clear();
                        while (nextXPathIterator2.MoveNext())
                        {
                            // Each row becomes a pair [TransportIdentifier,
                            // ActiveTransportIdentifier], and a missing element is stored as an
                            // empty string.
                            XPathNavigator node_TransportIdentifier = nextXPathIterator2.Current.SelectSingleNode("./*[local-name()='TransportIdentifier']");
                            XPathNavigator node_ActiveTransportIdentifier = nextXPathIterator2.Current.SelectSingleNode("./*[local-name()='ActiveTransportIdentifier']");
                            string[] transport = new string[2];
                            if (node_TransportIdentifier != null)
                                transport[0] = node_TransportIdentifier.Value;
                            else transport[0] = "";

                            if (node_ActiveTransportIdentifier != null)
                                transport[1] = node_ActiveTransportIdentifier.Value;
                            else transport[1] = "";
                            transportmeans.Add(transport);
                        }
                        // Only rows with both values filled are tested. Such a row needs another
                        // row (j ≠ i) whose TransportIdentifier equals its
                        // ActiveTransportIdentifier and whose own ActiveTransportIdentifier is
                        // empty. Example: rows [A, B] and [B, ""] pass. With [A, B] and [B, C],
                        // [A, B] fails because the second row's active value is filled. [A, B]
                        // alone also fails.
                        for (int i = 0; i < transportmeans.Count; i++)
                            if (transportmeans[i][0] != "" && transportmeans[i][1] != "")
                            {
                                bool find = false;
                                for (int j = 0; j < transportmeans.Count; j++)
                                {
                                    if (i != j && transportmeans[j][0] == transportmeans[i][1] && transportmeans[j][1] == "")
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                                // An unmatched row adds one box 18 error, and the break then
                                // leaves the row loop. Each consignment therefore adds at most one
                                // error.
                                if (!find)
                                {
                                    ELFunctionResult result = new ELFunctionResult();
                                    result.SetDataFromFunction(typeof(EDT_018_999_99_9));
                                    result.Component = "";
                                    result.IsListGoodys = false;
                                    // Goods number and TNVED are taken from the consignment
                                    // iterator, whose current node is the consignment, not a goods
                                    // item.
                                    result.GoodyNum = ElUtils.GoodyNum(nextXPathIterator, "GoodsNumeric");
                                    result.TNVED = ElUtils.GetTNVED(nextXPathIterator);
                                    result.Box = Box.box_18;
                                    f.Add(result);
                                    break;
                                }
                            }
                    }
                }
            }
            return f;
        }
    }
    /// <summary>
    /// ИД 021. Проверка графы 21. Проверяется правильность заполнения номера ТС и номера прицепа
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_021_999_99_9
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_021_999_99_9; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.021.999.99.9"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка графы 21. Проверяется правильность заполнения номера ТС и номера прицепа"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Незаполнена информация об активном транспортном средстве в отдельной строке"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADout_CUBorderTransport"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            XPathNavigator nav = doc.CreateNavigator();
            // Uses the same per-consignment pairing rule as the box 18 check, applied to
            // TransportMeans rows under ESADout_CUBorderTransport and reported against box 21.
            XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']");

            // There is no configuration switch; the list is always returned, empty when every
            // consignment passes.
            List<ELFunctionResult> f = new List<ELFunctionResult>();

            if (nextXPathIterator != null)
            {
                // The buffer is cleared before each consignment's rows are collected, so pairs are
                // matched only inside one consignment.
                List<string[]> transportmeans = new List<string[]>(); ;
                while (nextXPathIterator.MoveNext())
                {
                    XPathNodeIterator nextXPathIterator2 = nextXPathIterator.Current.Select("./*[local-name()='ESADout_CUBorderTransport']/*[local-name()='TransportMeans']");

                    if (nextXPathIterator2 != null)
                    {
                        transportmeans.Clear();
                        while (nextXPathIterator2.MoveNext())
                        {
                            XPathNavigator node_TransportIdentifier = nextXPathIterator2.Current.SelectSingleNode("./*[local-name()='TransportIdentifier']");
                            XPathNavigator node_ActiveTransportIdentifier = nextXPathIterator2.Current.SelectSingleNode("./*[local-name()='ActiveTransportIdentifier']");
                            string[] transport = new string[2];
                            if (node_TransportIdentifier != null)
                                transport[0] = node_TransportIdentifier.Value;
                            else transport[0] = "";

                            if (node_ActiveTransportIdentifier != null)
                                transport[1] = node_ActiveTransportIdentifier.Value;
                            else transport[1] = "";
                            transportmeans.Add(transport);
                        }
                        // A row with both identifiers filled needs another row whose
                        // TransportIdentifier equals its ActiveTransportIdentifier and whose
                        // ActiveTransportIdentifier is empty. Example: [A, B] with [B, ""] passes,
                        // while [A, B] alone fails.
                        for (int i = 0; i < transportmeans.Count; i++)
                            if (transportmeans[i][0] != "" && transportmeans[i][1] != "")
                            {
                                bool find = false;
                                for (int j = 0; j < transportmeans.Count; j++)
                                {
                                    if (i != j && transportmeans[j][0] == transportmeans[i][1] && transportmeans[j][1] == "")
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                                // The break after adding the error limits the result to one per
                                // consignment.
                                if (!find)
                                {
                                    ELFunctionResult result = new ELFunctionResult();
                                    result.SetDataFromFunction(typeof(EDT_021_999_99_9));
                                    result.Component = "";
                                    result.IsListGoodys = false;
                                    result.GoodyNum = ElUtils.GoodyNum(nextXPathIterator, "GoodsNumeric");
                                    result.TNVED = ElUtils.GetTNVED(nextXPathIterator);
                                    result.Box = Box.box_21;
                                    f.Add(result);
                                    break;
                                }
                            }
                    }
                }
            }
            return f;
        }
    }
}
