/*
 * Warns, for export declarations, about every goods item whose TNVED commodity code starts with
 * "27", asking the user to check the export duty type code. Exec runs only while DT_47_009_Enabled
 * is on, and only when the root CustomsProcedure value is exactly "ЭК". Any other direction, or a
 * missing element, yields an empty list. Each matching item gets its own result carrying the goods
 * number and the raw TNVED string.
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
    public static class EDT_033_27_34_38
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_033_27_34_38;
            }
        }

        /// <summary>
        ///
        /// </summary>
		public static string Code
        {
            get
            {
                return "EDT.033.27.34.38";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Content
        {
            get
            {
                return "Если направление \"ЭК\" и код тнвэд начинается с 27, то выводим предупреждение \"Проверьте код вида вывозной пошлины\"";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Message
        {
            get
            {
                return "Проверьте код вида вывозной пошлины";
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
                return string.Empty;
            }
        }

        /// <summary>
        /// Пермещение ЭК и код ТНВЭД начинается на 27
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {	
            // A disabled switch gives null. Every other path returns the list built below, which
            // may be empty.
            if (!LocalFLKConfig.DT_47_009_Enabled)
                return null;

            var retvalue = new List<ELFunctionResult>();

            var navDoc = doc.CreateNavigator();
            XPathNavigator xCustomsProcedure = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsProcedure']");
            // Value is the element's text and is compared exactly, so surrounding spaces or a
            // different case skip the check.
            if (xCustomsProcedure != null && xCustomsProcedure.Value == "ЭК")
            {
	            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
	            if (itr1 != null)
	            {
		            while (itr1.MoveNext())
		            {
			            var goodsTNVEDCode = itr1.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");
			            // The code must be longer than two characters, so a value of exactly "27"
			            // is not reported. A value of "2709000000" is reported, because its first
			            // two characters are "27".
			            if (goodsTNVEDCode != null && goodsTNVEDCode.Value != null && goodsTNVEDCode.Value.Length > 2 && goodsTNVEDCode.Value.Substring(0, 2) == "27")
			            {
				            var funcResult = new ELFunctionResult();
				            funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
				            funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
				            // The TNVED is copied from the node already read here, rather than
				            // fetched through ElUtils.GetTNVED as the other checks do.
				            funcResult.TNVED = goodsTNVEDCode.Value;
				            funcResult.SetDataFromFunction(typeof(EDT_033_27_34_38));
				            funcResult.Component = string.Empty;
				            funcResult.Box = Box.Gr_33_27_34_38;
				            retvalue.Add(funcResult);
			            }
		            }
	            }
            }
            return retvalue;
        }
    }
}
