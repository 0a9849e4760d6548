/*
 * Checks that the surname of the person who filled in the declaration is present and non-empty.
 * When it is not, Exec reports a single soft result against box 54. Exec returns null when its
 * enable flag is off. Otherwise it returns a list that is empty when a surname is found. The
 * lookup tries the filled-person block inside the goods shipment first and falls back to a
 * filled-person block under the root element.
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
    /// Класс, описывающий проверку EDT.054.009.00.2
    /// </summary>
    [ELFunctionAttribute()]
    public static class EDT_054_009_00_2
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_54_009_2;
            }
        }

        public static string Code
        {
            get
            {
                return "EDT.054.009.00.2";
            }
        }

        public static string Content
        {
            get
            {
                return @"Реквизит ""Фамилия лица, заполнившего Декларацию"" (графа 54) проверяется на заполнение";
            }
        }

        public static string Message
        {
            get
            {
                return @"Реквизит ""Фамилия лица, заполнившего Декларацию"" (графа 54) не заполнен";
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
                return "ESADout_CU:ESADout_CUGoodsShipment -> ESADout_CU:ESADout_CUFilledPerson -> cat_ru:PersonSurname";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_54_002_Enabled)
                return null;

            XPathNavigator nav = doc.CreateNavigator();

            // The path is namespace-agnostic because of local-name(). When several filled-person
            // blocks exist, only the first PersonSurname in document order is checked.
            XPathNavigator PersonSurname = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='PersonSurname']");
            if (PersonSurname == null)
                PersonSurname = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='FilledPerson']/*[local-name()='PersonSurname']");

            var retVal = new List<ELFunctionResult>();
            // Both an absent element and an element with no text produce the result. Text made
            // only of spaces counts as filled, because IsNullOrEmpty does not trim.
            if (PersonSurname == null || String.IsNullOrEmpty(PersonSurname.Value))
            {
                ELFunctionResult functionResult = new ELFunctionResult();
                functionResult.SetDataFromFunction(typeof(EDT_054_009_00_2));
                functionResult.Component = "";
                functionResult.Box = BrokerDataClasses.Box.Box_54;
                retVal.Add(functionResult);
            }

            return retVal;
        }
    }
}
