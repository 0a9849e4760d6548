/*
 * Checks that the identity document number of the person who filled in the declaration is filled
 * in, and flags box 54 with a soft result when it is not. Exec returns null when its enable flag
 * is off. Otherwise it returns a list that is empty when a number is present. The number is
 * searched for under IdentityCard, first in the goods shipment's filled-person block and then in a
 * filled-person block under the root.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    /// <summary>
    /// Класс, описывающий проверку EDT.054.025.00.0
    /// </summary>
    [ELFunctionAttribute()]
    public static class EDT_054_025_00_0
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_54_025;
            }
        }

        public static string Code
        {
            get
            {
                return "EDT.054.025.00.0";
            }
        }

        public static string Content
        {
            get
            {
                return @"Проверяется на заполнение номер документа, удостоверяющего личность (графа 54)";
            }
        }

        public static string Message
        {
            get
            {
                return "Не заполнен номер документа, удостоверяющего личность (графа 54)";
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
                return "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUFilledPerson\u200B/IdentityCard/IdentityCardNumber";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_54_004_Enabled)
                return null;

            XPathNavigator nav = doc.CreateNavigator();

            // local-name() makes every step ignore namespaces. Only the first IdentityCardNumber
            // found in document order is considered.
            XPathNavigator CardNumber = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardNumber']");
            if(CardNumber == null)
                CardNumber = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='FilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardNumber']");

            var retVal = new List<ELFunctionResult>();
            // An element that is missing, or present but empty, triggers the single result.
            // Because Value returns the element's text content, whitespace-only text counts as
            // filled.
            if (CardNumber == null || string.IsNullOrEmpty(CardNumber.Value))
            {
                ELFunctionResult functionResult = new ELFunctionResult();
                functionResult.SetDataFromFunction(typeof(EDT_054_025_00_0));
                functionResult.Component = "";
                functionResult.Box = BrokerDataClasses.Box.Box_54;
                retVal.Add(functionResult);
            }

            return retVal;
        }
    }
}
