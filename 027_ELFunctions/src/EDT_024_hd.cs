/*
 * Two box 24 checks run on a declaration XML. Each is a static class whose properties describe the
 * rule and whose Exec reads the document through an XPathNavigator. EDT_024_101_00_0 requires both
 * DealNatureCode and DealFeatureCode under ESADout_CUMainContractTerms to be present and
 * non-empty. EDT_024_102_00_0 looks up a present DealNatureCode in dictionary 46. Each Exec
 * returns null when its LocalFLKConfig flag is off; otherwise it returns an empty list when the
 * rule holds, or a list with one document-level result. The XPath steps match on local-name(), so
 * the elements are found whatever namespace prefix the document uses.
 */
using System.Xml.XPath;
using System.Collections.Generic;
using BrokerDataClasses;
using BaseDict;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.024.101.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_024_101_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_024_101_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.024.101.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Графа 24 Проверяется на заполнение (оба раздела)"; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Реквизит \"Код характера сделки\" или \"Код особенности сделки (договора)\" (графа 24) не заполнен"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUMainContractTerms/DealNatureCode"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_24_001_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //Реквизит "Код характера сделки" (графа 24)
            var DealNatureCode = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealNatureCode']");
            //Реквизит "Код особенности сделки (договора)" (графа 24)
            var DealFeatureCode = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealFeatureCode']");
            
            // Both codes must be filled, and a missing element is treated the same as an element
            // with empty text. For example, a filled DealNatureCode with no DealFeatureCode
            // element gives true, and so does an empty DealNatureCode with a filled
            // DealFeatureCode.
            bool error =
                (DealNatureCode == null || string.IsNullOrEmpty(DealNatureCode.Value))
                || (DealFeatureCode == null || string.IsNullOrEmpty(DealFeatureCode.Value));

            // Only one result is added whichever of the two codes is missing, and the message
            // names both codes.
            if (error)
            {
                // The result is filled from this class's type and then marked as document-level:
                // it has no component, is not tied to a goods item and carries no item number or
                // TNVED code, only box 24.
                ELFunctionResult result = new ELFunctionResult();
                result.SetDataFromFunction(typeof(EDT_024_101_00_0));
                result.Component = "";
                result.IsListGoodys = false;
                result.Box = Box.Box_24;
                results.Add(result);
            }
            // An empty list means the rule passed; null is returned only when the check is
            // switched off.
            return results;
        }
    }

    /// <summary>
    /// EDT.024.102.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_024_102_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_024_102_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.024.102.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Если графа 24 заполнена, проверяется по Классификатору особенностей внешнеэкономической сделки, используемому в государстве\u00A0–\u00A0члене Таможенного союза"; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Реквизит \"Код характера сделки\" (графа 24) не найден в НСИ"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUMainContractTerms/DealNatureCode"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_24_002_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //Реквизит "Код характера сделки" (графа 24)
            var DealNatureCode = nav.SelectSingleNode(@"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealNatureCode']");
            //проверка наличия значения в нав
            bool HasValue = DealNatureCode != null && !string.IsNullOrEmpty(DealNatureCode.Value);
            //Наличие кода в НСИ
            bool ErrorCode = false;
            //проверка наличия кода в НСИ
            if (HasValue)
            {
                // Dictionary 46 is cast to sprDealCharacter, so the cast throws if GetDictionary
                // returns another type for this id. The lookup runs only for a non-empty code, so
                // a missing code passes here and is reported by EDT_024_101_00_0 instead.
                // DealFeatureCode is never looked up.
                ErrorCode = !((sprDealCharacter)AppData.Dictionarys.GetDictionary(46)).CodeExists(DealNatureCode.Value);
            }

            // The static Message is used as it stands, without the code that was not found.
            if (ErrorCode)
            {
                ELFunctionResult result = new ELFunctionResult();
                result.SetDataFromFunction(typeof(EDT_024_102_00_0));
                result.Component = "";
                result.IsListGoodys = false;
                result.Box = Box.Box_24;
                results.Add(result);
            }
            // The list holds at most one result, since the check covers a single document-level
            // code.
            return results;
        }
    }
}
