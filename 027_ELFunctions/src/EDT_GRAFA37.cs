/*
 * Flags goods whose preceding customs procedure code is "00" even though the goods item lists
 * preceding documents. One soft box-37 result is added per such goods item, with its number, list
 * flag and commodity code. The whole check returns null when its flag is off, and an empty list
 * for declarations whose kind is "ВДТ". Otherwise it returns a list holding one entry per flagged
 * goods item.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using Core;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    [ELFunctionAttribute()]
    public static class EDT_GRAFA37
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_GRAFA37;
            }
        }
        public static string Code
        {
            get
            {
                return "EDT_GRAFA37";
            }
        }

        public static string Content
        {
            get
            {
                return "Требуется проверить код предшествующей процедуры";
            }
        }

        public static string Message
        {
            get
            {
                return "Требуется проверить код предшествующей процедуры";
            }
        }

        public static BrokerDataClasses.ELCriticalLevel CriticalLevel
        {
            get
            {
                return BrokerDataClasses.ELCriticalLevel.clSoft;
            }
        }

        public static string Element
        {
            get
            {
                return "";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_37_001_Enabled)
                return null;

            List<ELFunctionResult> retVal = new List<ELFunctionResult>();

            XPathNavigator nav = doc.CreateNavigator();

            var ConstKindCode = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='DeclarationKind']");
            // The kind is upper-cased before comparing, so lower- or mixed-case spelling of the
            // same value also skips the check. The early return is an empty list, not null.
            if (ConstKindCode != null && ConstKindCode.Value.ToUpper() == "ВДТ")
                return retVal;

            XPathNodeIterator goodyIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (goodyIterator != null)
            {
                while (goodyIterator.MoveNext())
                {
                    XPathNavigator gd = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsClassificationCode']");
                    // List goods (classification code 2) are skipped, as in EDT_GRAFA33.
                    if (gd != null && gd.Value == "2")
                        continue;

                    XPathNodeIterator preceding = goodyIterator.Current.Select("./*[local-name()='ESADout_CUPrecedingDocument']");
                    // Only goods with at least one ESADout_CUPrecedingDocument child are checked.
                    // Goods without preceding documents never produce a result, whatever their
                    // procedure code.
                    if (preceding == null || preceding.Count == 0)
                        continue;

                    // SelectSingleNode takes the first PrecedingCustomsModeCode across all
                    // ESADCustomsProcedure children. The comparison with "00" is exact, so "0" or
                    // " 00" does not match.
                    XPathNavigator Custom = goodyIterator.Current.SelectSingleNode("./*[local-name()='ESADCustomsProcedure']/*[local-name()='PrecedingCustomsModeCode']");
                    if (Custom != null && Custom.Value == "00")
                    {
                        ELFunctionResult resultClass = new ELFunctionResult() { GoodyNum = ElUtils.GoodyNum(goodyIterator), IsListGoodys = ElUtils.IsListGoodys(goodyIterator), TNVED = ElUtils.GetTNVED(goodyIterator) };
                        resultClass.SetDataFromFunction(typeof(EDT_GRAFA37));
                        resultClass.Component = "";
                        resultClass.Box = BrokerDataClasses.Box.Box_37;
                        retVal.Add(resultClass);
                    }
                }
            }

            // When no goods item matches, the returned list is empty rather than null.
            return retVal;
        }
    }
}
