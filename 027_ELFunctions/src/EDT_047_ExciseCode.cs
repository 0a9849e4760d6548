/*
 * Flags goods items that declare a payment whose mode code begins with "4" while their TNVED code
 * does not start with 8702, 8703 or 8704. Exec walks every ESADout_CUGoods item and skips those
 * whose first four TNVED characters are in that list. For each remaining item it scans the payment
 * calculation rows, and the first matching row produces one Box 47 error for that item. It returns
 * null when the DT_47_008 switch is off or nothing matched; otherwise it returns the list of
 * results.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class EDT_047_ExciseCode
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_047_ExciseCode;
            }
        }

        public static string Code
        {
            get
            {
                return "047.ExciseCode";
            }
        }        

        public static string Content
        {
            get
            {                
                return "Г47. Необходимо проверить правильность кода вида платежа для акциза.";
            }
        }

        public static string Message
        {
            get
            {                
                return "Необходимо проверить правильность кода вида платежа для акциза.";
            }
        }

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Error;
            }
        }

        public static string Element
        {
            get { return ""; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // The check is gated by local configuration. When it is off, nothing is inspected and
            // null is returned, the same value a passing document gets.
            if (!LocalFLKConfig.DT_47_008_Enabled) return null;

                XPathNodeIterator gsArray = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
                List<ELFunctionResult> res = new List<ELFunctionResult>();

                while (gsArray.MoveNext())
                {
                    var tnvedList = new string[] { "8702", "8703", "8704" };
                    var tnved = ElUtils.GetTNVED(gsArray);
                    // An empty code, or one shorter than four characters, cannot match the list,
                    // so such items are still checked. Example: 8703231940 has prefix 8703 and is
                    // skipped; 2203000100 has prefix 2203 and its payment rows are scanned.
                    if (String.IsNullOrEmpty(tnved) || tnved.Length < 4 || !tnvedList.Contains(tnved.Substring(0, 4)))
                    {
                        XPathNodeIterator paymentArray = gsArray.Current.Select("./*[local-name()='ESADout_CUCustomsPaymentCalculation']");
                        while (paymentArray.MoveNext())
                        {
                            var payModelField = paymentArray.Current.SelectSingleNode("./*[local-name()='PaymentModeCode']");
                            // A row without a PaymentModeCode element is ignored. Only the leading
                            // character of the mode code is tested.
                            if (payModelField != null && payModelField.Value.StartsWith("4"))
                            {
                                ELFunctionResult fRes = new ELFunctionResult();
                                fRes.GoodyNum = ElUtils.GoodyNum(gsArray, "GoodsNumeric");
                                fRes.IsListGoodys = ElUtils.IsListGoodys(gsArray);
                                fRes.TNVED = ElUtils.GetTNVED(gsArray);
                                fRes.SetDataFromFunction(typeof(EDT_047_ExciseCode));
                                fRes.Component = "";
                                fRes.Box = Box.Box47;
                                res.Add(fRes);
                                // Stopping after the first matching row means each goods item
                                // yields at most one result, even if several of its rows start
                                // with 4.
                                break;
                            }
                        }
                    }
                }
                // An empty list becomes null, so callers get null both for a disabled check and
                // for a passing document.
                if (res.Count > 0)
                    return res;
                
            return null;
        }        
    }

}
