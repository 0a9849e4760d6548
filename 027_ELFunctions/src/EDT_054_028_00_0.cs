/*
 * Compares the identity document date of the declaration filler with the declaration's execution
 * date, and flags box 54 when the document date is later. Exec returns null when its flag is off,
 * or when either date is missing, empty or fails to parse with the shared Core.FormatInfo date
 * format. In those cases no result is produced at all rather than an error. When both dates parse,
 * Exec returns a list that is empty unless the card date is strictly later.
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
    /// Класс, описывающий проверку EDT.054.028.00.0
    /// </summary>
    [ELFunctionAttribute()]
    public static class EDT_054_028_00_0
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_54_028;
            }
        }

        public static string Code
        {
            get
            {
                return "EDT.054.028.00.0";
            }
        }

        public static string Content
        {
            get
            {
                return "Дата документа, удостоверяющего личность (графа 54) проверяется на непревышение даты декларации";
            }
        }

        public static string Message
        {
            get
            {
                return "Дата документа, удостоверяющего личность (графа 54) заполнена некорректно (превышает дату декларации)";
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
            if (!LocalFLKConfig.DT_54_006_Enabled)
                return null;

            XPathNavigator nav = doc.CreateNavigator();

            // The execution date is looked for first in the goods shipment's filled-person block
            // and then directly under the root. EDT_GRAFA33 uses the same order.
            XPathNavigator ExecutionDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']");
            if (ExecutionDate == null)
                ExecutionDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");

            XPathNavigator CardDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardDate']");
            if(CardDate == null)
                CardDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='FilledPerson']/*[local-name()='IdentityCard']/*[local-name()='IdentityCardDate']");

            DateTime DateDecl = DateTime.MinValue;
            // Both branches return null. A declaration without a usable execution date is
            // therefore skipped rather than reported, and the card date is never examined in that
            // case.
            if (ExecutionDate != null && !String.IsNullOrEmpty(ExecutionDate.Value))
            {
                // With DateTimeStyles.None, a value that does not match the format info's patterns
                // fails TryParse. That also exits with null.
                if (!DateTime.TryParse(ExecutionDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out DateDecl))
                    return null;
            }
            else
                return null;

            DateTime CardDateTime = DateTime.MinValue;
            if (CardDate != null && !String.IsNullOrEmpty(CardDate.Value))
            {
                if (!DateTime.TryParse(CardDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out CardDateTime))
                    return null;
            }
            else
                return null;

            var retVal = new List<ELFunctionResult>();

            // The comparison is strict and includes any time part. Equal dates are not flagged,
            // while a card date one day after the declaration date is.
            if (CardDateTime > DateDecl)
            {
                ELFunctionResult functionResult = new ELFunctionResult();
                functionResult.SetDataFromFunction(typeof(EDT_054_028_00_0));
                functionResult.Component = "";
                functionResult.Box = BrokerDataClasses.Box.Box_54;
                retVal.Add(functionResult);
            }

            return retVal;
        }
    }
}
