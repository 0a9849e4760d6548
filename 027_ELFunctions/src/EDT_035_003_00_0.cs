/*
 * Compares gross and net weight on every goods item and reports a critical box 35 result for each
 * item whose gross weight is smaller than its net weight. An item is checked only when both weight
 * elements exist, are non-empty and parse as decimals with FormatInfo.NumberFormat. Anything else
 * is skipped without a report, so missing or malformed weights never raise this error. Exec is
 * gated by the DT_35_002_Enabled setting and returns null when that setting is off or nothing is
 * found.
 */
using BrokerDataClasses;
using Core;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
   /// <summary>
    ///  EDT.035.003.00.0 - Если вес брутто (графа 35) заполнен, значение должно быть больше или равен весу нетто (XML: узел /ESADout_CU/.../ESADout_CUGoods/NetWeightQuantity).
   /// </summary>
    [ELFunctionAttribute]
    public static class EDT_035_003_00_0
    {

        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_035_003_00_0;
            }
        }
        public static string Code
        {
            get
            {
                return "EDT.035.003.00.0";


            }
        }

        public static string Content
        {
            get
            {
                return "Если вес брутто (графа 35) заполнен, значение должно быть больше или равен весу нетто (XML: узел \u200B/ESADout_CU\u200B/...\u200B/ESADout_CUGoods\u200B/NetWeightQuantity).";
            }

        }

        public static string Message
        {
            get
            {
                return "Вес брутто (графа 35) не может быть меньше веса нетто (гр.38)";
            }

        }

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                //Обязательно 
                return ELCriticalLevel.Critical;
            }

        }

        public static string Element
        {
            get
            {
                //Обязательно
                return "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/GrossWeightQuantity";
            }
        }
     
      

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_35_002_Enabled)
                return null;

            var ls = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (ls != null)
            {
                List<ELFunctionResult> lsr = new List<ELFunctionResult>();
                while (ls.MoveNext())
                {
                    var an_NetWeightQuantity = ls.Current.SelectSingleNode("./*[local-name()='NetWeightQuantity']");
                    var an_GrossWeightQuantity = ls.Current.SelectSingleNode("./*[local-name()='GrossWeightQuantity']");
                    // Both texts must be non-empty before any parsing, so an item with only one
                    // weight filled is never compared.
                    if ( (an_NetWeightQuantity!= null) && (an_GrossWeightQuantity!= null) 
                        && (!string.IsNullOrEmpty(an_NetWeightQuantity.Value)) && (!string.IsNullOrEmpty(an_GrossWeightQuantity.Value)) )
                    {
                        decimal NetWeightQuantity = 0;
                        decimal GrossWeightQuantity = 0;
                        // NumberStyles.Any admits signs, currency symbols, group separators and
                        // exponents, using the separators defined in FormatInfo.NumberFormat. The
                        // && chain short-circuits, so a failed net parse stops before gross is
                        // parsed. Example: net 120.5 and gross 118 gives 118 < 120.5, which is
                        // reported. Equal weights pass.
                        if (decimal.TryParse(an_NetWeightQuantity.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out NetWeightQuantity)
                            && decimal.TryParse(an_GrossWeightQuantity.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out GrossWeightQuantity)
                            && (GrossWeightQuantity < NetWeightQuantity)
                            )
                        {

                            ELFunctionResult result = new ELFunctionResult();

                            // The item number, list flag and TN VED code come from the iterator's
                            // current goods node. SetDataFromFunction then copies this class's
                            // code and texts onto the result.
                            result.GoodyNum = ElUtils.GoodyNum(ls, "GoodsNumeric");
                            result.IsListGoodys = ElUtils.IsListGoodys(ls);
                            result.TNVED = ElUtils.GetTNVED(ls);
                            result.SetDataFromFunction(typeof(EDT_035_003_00_0));
                            result.Component = "";
                            result.Box = Box._35;
                            lsr.Add(result);
                        }
                    }
                }
                // An empty list becomes null, matching the disabled case.
                if (lsr.Count > 0)
                    return lsr;
            }
            return null;
        }

    }
}
