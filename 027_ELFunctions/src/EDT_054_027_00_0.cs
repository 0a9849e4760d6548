/*
 * Checks that the issue date of the filler's identity document is filled in, and reports box 54
 * with a soft result when it is not. Only presence is tested here: the text is not parsed as a
 * date, so an unparsable value passes. Ordering against the declaration date is left to
 * EDT_054_028_00_0. Exec returns null when its flag is off, and otherwise a list that is empty
 * when a date is present.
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
    /// Класс, описывающий проверку EDT.054.027.00.0
    /// </summary>
    [ELFunctionAttribute()]
    public static class EDT_054_027_00_0
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_54_027;
            }
        }

        public static string Code
        {
            get
            {
                return "EDT.054.027.00.0";
            }
        }

        public static string Content
        {
            get
            {
                return @"Проверяется на заполнение дата документа, удостоверяющего личность (графа 54)";
            }
        }

        public static string Message
        {
            get
            {
                return "Не заполнена дата документа, удостоверяющего личность (графа 54)";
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
                return "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUFilledPerson\u200B/IdentityCard/IdentityCardDate";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_54_005_Enabled)
                return null;

            XPathNavigator nav = doc.CreateNavigator();

            // The same two-place lookup is used as in EDT_054_028_00_0: first the goods shipment's
            // filled-person block, then the filled-person block directly under the root.
            XPathNavigator CardDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardDate']");
            if(CardDate == null)
                CardDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='FilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardDate']");

            var retVal = new List<ELFunctionResult>();
            // A missing element and an empty one both lead to the result. No date parsing happens,
            // so any non-empty text is accepted.
            if (CardDate == null || string.IsNullOrEmpty(CardDate.Value))
            {
                ELFunctionResult functionResult = new ELFunctionResult();
                functionResult.SetDataFromFunction(typeof(EDT_054_027_00_0));
                functionResult.Component = "";
                functionResult.Box = BrokerDataClasses.Box.Box_54;
                retVal.Add(functionResult);
            }

            return retVal;
        }
    }
}
