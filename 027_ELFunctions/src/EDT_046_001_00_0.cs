/*
 * Reports every goods item whose statistical cost (column 46) parses to a negative number. The
 * check runs only while DT_46_001_Enabled is on. It is skipped entirely when the root
 * CustomsModeCode is "80". Each negative item yields one result with its goods number, TNVED code
 * and the Gr46_CostLessZero box.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using BrokerDataClasses;

namespace ELFunctions
{
    [ELFunctionAttribute]
    /// <summary>
    ///
    /// </summary>
    public static class EDT_046_001_00_0
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID => ELFunctionsID.EDT_046_001_00_0;

        /// <summary>
        ///
        /// </summary>		
        public static string Code => "EDT.046.001.00.0";

        /// <summary>
        ///
        /// </summary>
        public static string Content => "Значение графы 46 проверяется на заполнение. Кроме ИМ80 и ЭК80";

        /// <summary>
        ///
        /// </summary>
        public static string Message => "Значение графы 46 (статистическая стоимость товара) должно быть больше или равно нулю";

        /// <summary>
        ///
        /// </summary>
        public static ELCriticalLevel CriticalLevel => ELCriticalLevel.Error;

        /// <summary>
        ///
        /// </summary>
        public static string Element => "\u200BESADout_CU:ESADout_CUGoodsShipment -> ESADout_CU:ESADout_CUGoods -> catESAD_cu:StatisticalCost";

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Exec returns null when the switch is off, and also on the mode-80 exit below.
            if (!LocalFLKConfig.DT_46_001_Enabled)
                return null;
            List<ELFunctionResult> retvalue_ = new List<ELFunctionResult>();
            XPathNavigator navDoc = doc.CreateNavigator();
            XPathNavigator xCustomsModeCode = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsModeCode']");
            if (xCustomsModeCode != null)
            {
                if (xCustomsModeCode.Value == "80")
                {
                    return null;
                }
            }

            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (itr1 != null)
            {
                while (itr1.MoveNext())
                {
                    XPathNavigator xn = itr1.Current.SelectSingleNode("./*[local-name()='StatisticalCost']");
                    // The cost stays 0 when StatisticalCost is missing or empty, and TryParse also
                    // leaves 0 on failure, so those items are never reported. Only a value that
                    // parses below zero is reported.
                    decimal cost = 0;
                    if (xn != null && !string.IsNullOrEmpty(xn.Value))
                    {
                        // NumberStyles.Any with Core.FormatInfo accepts signs, thousands
                        // separators and parentheses. So "(5)" parses as -5 and is reported.
                        decimal.TryParse(xn.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat,
                                         out cost);
                    }


                    // Zero passes, because the test is strictly less than zero.
                    if (cost < 0)
                    {
                        ELFunctionResult funcResult = new ELFunctionResult();
                        funcResult.SetDataFromFunction(typeof(EDT_046_001_00_0));
                        funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
                        funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                        funcResult.TNVED = ElUtils.GetTNVED(itr1);
                        funcResult.Component = string.Empty;
                        funcResult.Box = BrokerDataClasses.Box.Gr46_CostLessZero;
                        retvalue_.Add(funcResult);
                    }
                }
            }
            return retvalue_;
        }
    }
}
