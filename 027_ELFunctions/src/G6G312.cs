/*
 * Checks that box 6, the shipment's TotalPackageNumber, equals the sum of PakageQuantity over the
 * goods items. Items for which ElUtils.IsListGoodys returns true are left out of the sum. A
 * mismatch produces a single Box 6 error for the whole document. Equality, including both values
 * being 0, returns null.
 */
using System;
using System.Collections.Generic;
using BrokerDataClasses;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G6G312
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G6G312;
            }
        }

        public static string Code
        {
            get
            {
                return "G6G312";
            }
        }        

        public static string Content
        {
            get
            {
                return @"Проверка графы 6 на равенство сумме общего количества контейнеров из графы 31.2";
            }
        }

        public static string Message
        {
            get
            {                
                return "Графа 6 не равняется общему количеству грузовых мест. Проверьте на заполнение в соответствие с инструкцией.";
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
            if (!LocalFLKConfig.DT_06_001_Enabled) return null;            

            // g6 stays 0 when the node is missing, blank or not an integer. A missing total is
            // therefore reported only if packages are declared.
            int g6 = 0;
            XPathNavigator nav = doc.CreateNavigator();
            XPathNavigator g6_node = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='TotalPackageNumber']");
            if (g6_node != null)
            {
                string g6_value = g6_node.Value;
                if (!String.IsNullOrEmpty(g6_value) && g6_value.Trim() != "")
                    Int32.TryParse(g6_value, out g6);
            }

            XPathNodeIterator g33 = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            int g312 = 0;
            if (g33 != null)
            {
                while (g33.MoveNext())
                {
                    if (!ElUtils.IsListGoodys(g33))
                    {
                        // Only the first PakageQuantity under the item's ESADGoodsPackaging is
                        // read.
                        XPathNavigator g312_node = g33.Current.SelectSingleNode("./*[local-name()='ESADGoodsPackaging']/*[local-name()='PakageQuantity']");
                        if (g312_node != null)
                        {
                            int temp = 0;
                            // Quantities that do not parse add nothing. Example: box 6 = 5 with
                            // items holding 2 and 3 packages passes, while 2 and 4 give a sum of 6
                            // and are reported.
                            if (Int32.TryParse(g312_node.Value, out temp))
                                g312 += temp;
                        }
                    }
                }
            }

            if (g6 != g312)
            {
                List<ELFunctionResult> res = new List<ELFunctionResult>();
                ELFunctionResult funcRes = new ELFunctionResult();
                funcRes.SetDataFromFunction(typeof(G6G312));
                funcRes.Component = "";
                funcRes.Box = Box.Box6;
                res.Add(funcRes);
                return res;
            }
            return null;
        }
    }
}
