/*
 * Validates the security label code of an ESADout_CU declaration. Exec takes SecurityLabelCode
 * from the filled person element, falling back to the one at the root. If a non-blank value
 * exists, it passes it to CheckProtectedLabelCode, and a failing code produces one result carrying
 * the class's default message. A missing or blank code is not reported.
 */
using System;
using System.Collections.Generic;
using BrokerDataClasses;
using System.Xml.XPath;

namespace ELFunctions
{        
    [ELFunctionAttribute]
    public static class ProtectedLabel2
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.ProtectedLabel2;
            }
        }

        public static string Code
        {
            get
            {
                return "ProtectedLabel2";
            }
        }        

        public static string Content
        {
            get
            {                
                return @"Проверка на правильность кода защитной наклейки";
            }
        }

        public static string Message
        {
            get
            {                
                return @"Не правильный код защитной наклейки (должен состоять из цифр и латинских букв, всего 6 символов";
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
            // Path of the checked field without namespaces, matching the first of the two
            // locations Exec looks in.
            get { return "/ESADout_CU/ESADout_CUGoodsShipment/ESADout_CUFilledPerson/SecurityLabelCode"; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_SecurityLabelCode_001_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();
            XPathNavigator cert = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='SecurityLabelCode']");
            if (cert == null)
                cert = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='SecurityLabelCode']");

            // Blank values stop here, so CheckProtectedLabelCode's own blank test is never the
            // reason a result is produced.
            if (cert != null && !String.IsNullOrEmpty(cert.Value) && cert.Value.Trim() != "")
            {
                if (!CheckProtectedLabelCode(cert.Value))
                {
                    List<ELFunctionResult> res = new List<ELFunctionResult>();
                    ELFunctionResult funcRes = new ELFunctionResult();
                    funcRes.SetDataFromFunction(typeof(ProtectedLabel2));
                    funcRes.Component = "";
                    res.Add(funcRes);
                    return res;
                }
            }
            return null;
        }


        /// <summary>
        /// Accepts exactly six characters, each a digit or an uppercase Latin letter from A to Z.
        /// Lowercase letters, spaces and other symbols fail. Example: AB12C3 passes, while ab12c3
        /// and AB12C fail. Null, empty or blank input returns false.
        /// </summary>
        public static bool CheckProtectedLabelCode(string code)
        {
            if (String.IsNullOrEmpty(code) || code.Trim() == "")
                return false;

            if (code.Length != 6)
                return false;

            for (int i = 0; i < code.Length; i++)
            {
                if (!(Char.IsDigit(code[i])))
                {
                    // 0x41 and 0x5a are the character codes of A and Z.
                    if (code[i] < 0x41 || code[i] > 0x5a)
                        return false;
                }
            }
            return true;
        }


    }

}
