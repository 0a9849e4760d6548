using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Проверка на заполнение.
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_001_001_00_0
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_001_001_00_0; } }
        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.001.001.00.0"; } }
        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка на заполнение."; } }
        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Не заполнена графа 1 часть 1 (направление перемещение)"; } }
        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelProcessingPossible; } }
        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "/ESADout_CU/CustomsProcedure"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        /// <returns>Пустой список - функция не нашла ошибок; не пустой список - описание ошибок</returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!BrokerDataClasses.LocalFLKConfig.DT_01_001_Enabled) return null;
            XPathNavigator nav = doc.CreateNavigator();
            XPathNavigator node = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='CustomsProcedure']");
            // Whitespace-only content counts as not filled, just like a missing or empty element.
            if (node == null || string.IsNullOrEmpty(node.Value) || node.Value.Trim() == "")
            {
                List<ELFunctionResult> resultList = new List<ELFunctionResult>();
                ELFunctionResult result = new ELFunctionResult();
                result.SetDataFromFunction(typeof(EDT_001_001_00_0));
                // The component is "g1_1", part one of box 1, so the error is shown on that field.
                result.Component = "g1_1";
                result.Box = Box.box_01;
                resultList.Add(result);
                return resultList;
            }
            return null;
        }
    }


    /// <summary>
    /// Если заполнено, то значение должно быть из перечня: "ИМ", "ЭК".
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_001_002_00_0
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_001_002_00_0; } }
        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "EDT.001.002.00.0"; } }
        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Если заполнено, то значение должно быть из перечня: \"ИМ\", \"ЭК\"."; } }
        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Графа 1 часть 1 (направление перемещения) заполнена некорректно"; } }
        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelProcessingPossible; } }
        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "/ESADout_CU/CustomsProcedure"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        /// <returns>Пустой список - функция не нашла ошибок; не пустой список - описание ошибок</returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!BrokerDataClasses.LocalFLKConfig.DT_01_002_Enabled) return null;
            XPathNavigator nav = doc.CreateNavigator();
            XPathNavigator node = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='CustomsProcedure']");
            // An empty procedure is left to EDT_001_001_00_0, which keeps the two rules from
            // reporting the same fault twice.
            if (node == null || string.IsNullOrEmpty(node.Value) || node.Value.Trim() == "")
            {
                return null;
            }
            else if (node.Value != "ИМ" && node.Value != "ЭК")
            {
                List<ELFunctionResult> resultList = new List<ELFunctionResult>();
                ELFunctionResult result = new ELFunctionResult();
                result.SetDataFromFunction(typeof(EDT_001_002_00_0));
                result.Component = "g1_1";
                result.Box = Box.box_01;
                resultList.Add(result);
                return resultList;
            }
            return null;
        }
    }
}
