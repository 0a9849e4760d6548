using System.Collections.Generic;
using BrokerDataClasses;
using System.Xml.XPath;

namespace ELFunctions.KTS
{
    /// <summary>
    /// Проверка на заполнение номера ДТ
    /// </summary>
    [ELFunction]
    public static class EKTS_DTNumber
    {
        public static ELFunctionsID ID { get { return ELFunctionsID.EKTS_DTNumber; } }

        /// <summary>
        /// код проверки
        /// </summary>
        public static string Code { get { return "EKTS_DTNumber"; } }
        /// <summary>
        /// описание проверки ДТ
        /// </summary>
        public static string Content { get { return "Проверка на заполнение номера ДТ в КТС"; } }
        /// <summary>
        /// Сообщение
        /// </summary>
        public static string Message { get { return "Графа А не заполнена"; } }
        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.Debug; } }
        /// <summary>
        /// Путь к элементу
        /// </summary>
        public static string Element { get { return "KTSout_CU/DTNumber"; } }
        /// <summary>
        /// тело проверки
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // The rule fails only when the DTNumber element is absent. An element that is present
            // but empty is not reported.
            var navDoc = doc.CreateNavigator();
            // local-name() matches elements regardless of namespace, so both prefixed and
            // default-namespace documents are found.
            var ctrlNumberNode = navDoc.SelectSingleNode("/*[local-name()='KTSout_CU']/*[local-name()='DTNumber']");

            List<ELFunctionResult> lstRes = new List<ELFunctionResult>();

            //Если не заполнен
            if (ctrlNumberNode == null)
            {
                ELFunctionResult r = new ELFunctionResult();
                // Code, Content, Message, level and Element are filled from this class's static
                // properties.
                r.SetDataFromFunction(typeof(EKTS_DTNumber));

                r.Component = "";
                r.IsListGoodys = false;
                lstRes.Add(r);
            }


            return lstRes;
        }
    }

}
