/*
 * Checks that the first name of the person who filled in the declaration is present and non-empty.
 * When it is missing, Exec returns one soft result for box 54. Exec returns null when its enable
 * flag in LocalFLKConfig is off. Otherwise it returns a list that stays empty when a value is
 * found. The element is looked up first in the filled-person block inside the goods shipment, then
 * in a filled-person block directly under the root.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    /// <summary>
    /// Класс, описывающий проверку EDT.054.009.00.0
    /// </summary>
    [ELFunctionAttribute()]
    public static class EDT_054_009_00_0
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_54_009_1;
            }
        }

        public static string Code
        {
            get
            {
                return "EDT.054.009.00.0";
            }
        }

        public static string Content
        {
            get
            {
                return @"Реквизит ""Имя лица, заполнившего Декларацию"" (графа 54) проверяется на заполнение";
            }
        }

        public static string Message
        {
            get
            {
                return @"Реквизит ""Имя лица, заполнившего Декларацию"" (графа 54) не заполнен";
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
                return "ESADout_CU:ESADout_CUGoodsShipment -> ESADout_CU:ESADout_CUFilledPerson -> cat_ru:PersonName";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_54_003_Enabled)
                return null;

            XPathNavigator nav = doc.CreateNavigator();

            // Each path step matches on local-name(), so the lookup works whatever namespace
            // prefixes the document uses. SelectSingleNode takes the first match in document
            // order, so only one PersonName is examined.
            XPathNavigator PersonName = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='PersonName']");
            if (PersonName == null)
                PersonName = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='FilledPerson']/*[local-name()='PersonName']");

            var retVal = new List<ELFunctionResult>();
            // A missing node and an empty element are treated the same. Whitespace-only text is
            // not empty for IsNullOrEmpty, so a name of a single space passes.
            if (PersonName == null || String.IsNullOrEmpty(PersonName.Value))
            {
                ELFunctionResult functionResult = new ELFunctionResult();
                functionResult.SetDataFromFunction(typeof(EDT_054_009_00_0));
                functionResult.Component = "";
                functionResult.Box = BrokerDataClasses.Box.Box_54;
                retVal.Add(functionResult);
            }

            return retVal;
        }
    }
}
