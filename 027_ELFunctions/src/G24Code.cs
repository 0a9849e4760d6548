/*
 * Checks that the deal nature code in the main contract terms exists in the deal-character
 * dictionary, and reports one soft result when it does not. Exec returns null when its flag is
 * off, when that dictionary is not available, when the code element is missing or empty, and when
 * the code is found. A list is returned only for an unknown code.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using Core;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    [ELFunctionAttribute()]
    public static class G24Code
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_24;
            }
        }
        public static string Code
        {
            get
            {
                return "G24Code";
            }
        }

        public static string Content
        {
            get
            {
                return "Г24. Код характера сделки не соответствует справочнику";
            }
        }

        public static string Message
        {
            get
            {
                return "Код характера сделки не соответствует справочнику";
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
                return "";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_24_002_Enabled)
                return null;

            // наличие справочника
            if (!AppData.Dictionarys.ExistDictionary(BrokerDataClasses.SprCode.sprDealCharacter))
                return null;

            // ищем код
            XPathNavigator nav = doc.CreateNavigator().SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealNatureCode']");
            // The check looks at a single code for the whole declaration, so at most one result is
            // produced.
            if (nav != null)
            {
                string val = nav.Value;
                if (!string.IsNullOrEmpty(val))
                {
                    // The dictionary is fetched without a date, unlike the dated commodity
                    // dictionary lookup in EDT_GRAFA33. The result is cast directly to
                    // sprDealCharacter. The code is passed exactly as read, without trimming.
                    if (((BrokerDataClasses.Spr.sprDealCharacter)AppData.Dictionarys.GetDictionary(BrokerDataClasses.SprCode.sprDealCharacter)).GetDealCharacterByCode(val) == null)
                    {
                        var retVal = new List<ELFunctionResult>();
                        ELFunctionResult functionResult = new ELFunctionResult();
                        functionResult.SetDataFromFunction(typeof(G24Code));
                        functionResult.Component = "";
                        functionResult.Box = BrokerDataClasses.Box.Box_25;
                        retVal.Add(functionResult);
                        return retVal;
                    }
                }
            }
            // Null is returned in every non-error case, including a declaration with no deal
            // nature code.
            return null;
        }
    }
}
