/*
 * Reports every goods item of an ESADout_CU declaration that has no ESADGoodsPackaging child, so
 * that column 31 section 2 is filled for each item. Exec runs only while the DT_31_016_Enabled
 * switch is on, and it skips the whole declaration when the departure/arrival transport mode code
 * is "71" or "72". Code, Content, Message, CriticalLevel and Element are fixed values that
 * describe the check. Exec does not read them directly; it hands the class type to each result it
 * builds. Each failing item yields one result tagged with its goods number, its TNVED code and the
 * Gr31_DocumentAbsense box.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    ///
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_031_999_00_0
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_031_999_00_0;
            }
        }

        /// <summary>
        ///
        /// </summary>
		public static string Code
        {
            get
            {
                return "EDT.031.999.00.0";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Content
        {
            get
            {
                return "Проверяется на заполнение (г31.2 Сведения об упаковке товаров или Сведения о виде груза без упаковки), за исключением перемещения трубопроводным транспортом или по линиям электропередач (графа 26, XML: узел \u200B/ESADout_CU\u200B/...\u200B/ESADout_CUDepartureArrivalTransport\u200B/TransportModeCode = \"71\" или \"72\")";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Message
        {
            get
            {
                return "Не заполнен раздел \"Сведения о грузовых местах, поддонах и упаковке товаров\"  графа 31 раздел 2.";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Error;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Element
        {
            get
            {
                return "\u200B\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADGoodsPackaging";
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // When the switch is off, Exec returns null rather than an empty list. An enabled run
            // with no findings returns an empty list instead.
            if (!LocalFLKConfig.DT_31_016_Enabled)
                return null;
            XPathNavigator navDoc = doc.CreateNavigator();
            // Only the first TransportModeCode under ESADout_CUConsigment is read. If it is
            // absent, the check goes on as for any other transport.
            XPathNavigator TransportModeCode = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ESADout_CUDepartureArrivalTransport']/*[local-name()='TransportModeCode']");
            if (TransportModeCode != null)
            {
                // The match is exact: "71" and "72" exempt the whole declaration, while a padded
                // value such as " 71" does not.
                if (TransportModeCode.Value == "71" || TransportModeCode.Value == "72")
                {
                    return null;
                }
            }

            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            List<ELFunctionResult> retvalue_ = new List<ELFunctionResult>();
            if (itr1 != null)
            {
                while (itr1.MoveNext())
                {
                    // Only a direct child named ESADGoodsPackaging counts, whatever its namespace.
                    // Its content is not inspected, so an empty element passes.
                    XPathNavigator goodsPackaging = itr1.Current.SelectSingleNode("./*[local-name()='ESADGoodsPackaging']");

                    if (goodsPackaging == null)
                    {
                        ELFunctionResult funcResult = new ELFunctionResult();
                        funcResult.SetDataFromFunction(typeof(EDT_031_999_00_0));
                        funcResult.Component = string.Empty;
                        // These helpers take the iterator positioned on the current goods item, so
                        // they must run before the next MoveNext.
                        funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
                        funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                        funcResult.TNVED = ElUtils.GetTNVED(itr1);
                        funcResult.Box = Box.Gr31_DocumentAbsense;
                        retvalue_.Add(funcResult);
                    }
                }
            }
            return retvalue_;
        }
    }
}
