/*
 * Checks the 12-character BIN or IIN of four parties of an ESADout_CU declaration: the consignor
 * (box 2), the consignee (box 8), the financial adjusting responsible person (box 9) and the
 * declarant (box 14). Each party is checked only when its own configuration switch is on and its
 * RKOrganizationFeatures element exists. The four blocks share one result list and differ only in
 * path, message and box. All results are warnings, and null is returned when none were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    internal class kazBIN_g2_g8_g9_g14
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.kazBIN_g2_g8_g9_g14;
            }
        }

        public static string Code
        {
            get
            {
                return "kazBIN";
            }
        }        

        public static string Content
        {
            get
            {
                return @"Не заполнен (или не корректно заполнен) БИН/ИНН.";
            }
        }

        public static string Message
        {
            get
            {                
                return @"Возможные сообщения:
Не заполнен или некорректно заполнен БИН/ИНН в графе 2
Не заполнен или некорректно заполнен БИН/ИНН в графе 8
Не заполнен или некорректно заполнен БИН/ИНН в графе 9
Не заполнен или некорректно заполнен БИН/ИНН в графе 14";
            }
        }
        

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Warning;
            }
        }

        public static string Element
        {
            get { return ""; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            List<ELFunctionResult> res = new List<ELFunctionResult>();
            XPathNavigator nav = doc.CreateNavigator();
            // Reused by each block below for that block's own party node.
            XPathNavigator receiver;
            if (LocalFLKConfig.DT_02_001_Enabled)
            {
                receiver = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsignor']/*[local-name()='RKOrganizationFeatures']");
                // A party without RKOrganizationFeatures is skipped, so an absent party is never
                // reported.
                if (receiver != null)
                {
                    var bin = receiver.SelectSingleNode("./*[local-name()='BIN']");
                    // BIN is preferred. Only when the BIN node is absent is IIN looked up, and the
                    // assignment inside the condition places the IIN node into bin. If both are
                    // absent, the id is empty. A BIN that is present but empty gives an empty id
                    // even when IIN is filled.
                    var id = (bin == null && (bin = receiver.SelectSingleNode("./*[local-name()='IIN']")) == null) ? "" : bin.Value;
                    // Only the length is checked, not the characters. Example: 123456789012
                    // passes, while an 11-character value or an empty id is reported.
                    if (String.IsNullOrEmpty(id) || id.Length != 12)
                    {
                        ELFunctionResult funcRes = new ELFunctionResult();
                        funcRes.SetDataFromFunction(typeof(kazBIN_g2_g8_g9_g14));
                        funcRes.Message = "Не заполнен или некорректно заполнен БИН/ИНН в графе 2";
                        funcRes.Box = Box.Box2;
                        res.Add(funcRes);
                    }
                }
            }

            if (LocalFLKConfig.DT_08_001_Enabled)
            {
                receiver = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsignee']/*[local-name()='RKOrganizationFeatures']");
                if (receiver != null)
                {
                    var bin = receiver.SelectSingleNode("./*[local-name()='BIN']");
                    // Same BIN-then-IIN lookup and 12-character rule as for box 2, applied to the
                    // consignee.
                    var id = (bin == null && (bin = receiver.SelectSingleNode("./*[local-name()='IIN']")) == null) ? "" : bin.Value;
                    if (String.IsNullOrEmpty(id) || id.Length != 12)
                    {
                        ELFunctionResult funcRes = new ELFunctionResult();
                        funcRes.SetDataFromFunction(typeof(kazBIN_g2_g8_g9_g14));
                        funcRes.Message = "Не заполнен или некорректно заполнен БИН/ИНН в графе 8";
                        funcRes.Box = Box.Box8;
                        res.Add(funcRes);
                    }
                }
            }

            if (LocalFLKConfig.DT_09_001_Enabled)
            {
                receiver = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFinancialAdjustingResponsiblePerson']/*[local-name()='RKOrganizationFeatures']");
                if (receiver != null)
                {
                    var bin = receiver.SelectSingleNode("./*[local-name()='BIN']");
                    // Same lookup for the financial adjusting responsible person; a failure is
                    // tagged Box 9.
                    var id = (bin == null && (bin = receiver.SelectSingleNode("./*[local-name()='IIN']")) == null) ? "" : bin.Value;
                    if (String.IsNullOrEmpty(id) || id.Length != 12)
                    {
                        ELFunctionResult funcRes = new ELFunctionResult();
                        funcRes.SetDataFromFunction(typeof(kazBIN_g2_g8_g9_g14));
                        funcRes.Message = "Не заполнен или некорректно заполнен БИН/ИНН в графе 9";
                        funcRes.Box = Box.Box9;
                        res.Add(funcRes);
                    }
                }
            }

            if (LocalFLKConfig.DT_14_001_Enabled)
            {
                receiver = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUDeclarant']/*[local-name()='RKOrganizationFeatures']");
                if (receiver != null)
                {
                    var bin = receiver.SelectSingleNode("./*[local-name()='BIN']");
                    // Same lookup for the declarant; a failure is tagged Box 14.
                    var id = (bin == null && (bin = receiver.SelectSingleNode("./*[local-name()='IIN']")) == null) ? "" : bin.Value;
                    if (String.IsNullOrEmpty(id) || id.Length != 12)
                    {
                        ELFunctionResult funcRes = new ELFunctionResult();
                        funcRes.SetDataFromFunction(typeof(kazBIN_g2_g8_g9_g14));
                        funcRes.Message = "Не заполнен или некорректно заполнен БИН/ИНН в графе 14";
                        funcRes.Box = Box.Box14;
                        res.Add(funcRes);
                    }
                }
            }            

            // res is never null at this point, so the test only turns an empty list into null.
            if (res != null && res.Any())
                return res;
            return null;
        }
    }
}
