using BrokerDataClasses;
using System.Collections.Generic;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Проверка графы 20. 1 и 2 подразделы
    /// </summary>
    [ELFunctionAttribute]
    public static class G20
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.ELFunction_G20; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "G20"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка графы 20. Не заполнен 2 подраздел"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Проверка графы 20. Не заполнен 2 подраздел"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "\u200B/ESADout_CU\u200B/CUESADDeliveryTerms\u200B/DeliveryPlace"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //если параметр выключает данное правило то не будем проверять правило
            if (!LocalFLKConfig.DT_20_002_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();
            List<ELFunctionResult> result = new List<ELFunctionResult>();

            XPathNavigator DeliveryTermsStringCode = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='CUESADDeliveryTerms']/*[local-name()='DeliveryTermsStringCode']");

            XPathNavigator DeliveryPlace = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='CUESADDeliveryTerms']/*[local-name()='DeliveryPlace']");

            // An error is raised only when delivery terms are given but the delivery place is
            // missing or empty. With no delivery terms the rule passes even if the place is empty.
            if (DeliveryTermsStringCode != null && !string.IsNullOrEmpty(DeliveryTermsStringCode.Value) && ((DeliveryPlace == null) || (string.IsNullOrEmpty(DeliveryPlace.Value))))
            {
                ELFunctionResult resultG20 = new ELFunctionResult();

                resultG20.SetDataFromFunction(typeof(G20));
                resultG20.Component = "";
                resultG20.Message = string.Format(Message);
                resultG20.Box = Box.box_20;
                result.Add(resultG20);
            }

            // Unlike most rules here, this one returns an empty list rather than null when there
            // is no error.
            return result;
        }
    }
}
