/*
 * Reports every goods item that lacks a Preferencii element (column 36, preferences). The check
 * runs only while DT_36_002_Enabled is on. It is skipped entirely when the root CustomsModeCode is
 * "80", whatever the direction. Each item without the element yields one result with its goods
 * number, TNVED code and the Gr36_PreferencesAbsence box.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    ///
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_036_000_00_0
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_036_000_00_0;
            }
        }

        /// <summary>
        ///
        /// </summary>
		public static string Code
        {
            get
            {
                return "EDT.036.000.00.0";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Content
        {
            get
            {
                return @"Преференция (графа 36) проверяется на заполнение. Кроме ИМ80 и ЭК80";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Message
        {
            get
            {
                return @"Преференция (графа 36) не заполнена";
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
                return "\u200BESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/Preferencii";
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Exec returns null when the switch is off.
            if (!LocalFLKConfig.DT_36_002_Enabled)
                return null;
            List<ELFunctionResult> retvalue_ = new List<ELFunctionResult>();
            XPathNavigator navDoc = doc.CreateNavigator();

            // Проверяем на счет ИМ80 или ЭК80
            XPathNavigator xneCustomsModeCode = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsModeCode']");
            if (xneCustomsModeCode != null)
            {
                // Only the mode code is tested, so both import and export declarations with mode
                // "80" are skipped. This exit also returns null rather than an empty list.
                if (xneCustomsModeCode.Value == "80")
                {
                    return null;
                }
            }

            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (itr1 != null)
            {
                while (itr1.MoveNext())
                {
                    // Only presence is checked, so an empty Preferencii element passes. Only a
                    // direct child of the goods item counts.
                    if (itr1.Current.SelectSingleNode("./*[local-name()='Preferencii']") == null)
                    {
                        ELFunctionResult funcResult = new ELFunctionResult();
                        funcResult.SetDataFromFunction(typeof(EDT_036_000_00_0));
                        // The helpers read the goods item the iterator currently points at, so
                        // they run inside the loop before MoveNext advances it.
                        funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
                        funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                        funcResult.TNVED = ElUtils.GetTNVED(itr1);
                        funcResult.Component = string.Empty;
                        funcResult.Box = BrokerDataClasses.Box.Gr36_PreferencesAbsence;
                        retvalue_.Add(funcResult);
                    }
                }
            }
            // The list is empty when every item has the element.
            return retvalue_;
        }
    }
}
