/*
 * Each border customs office code in box 29 is checked against the customs dictionary as it stood
 * on the declaration's execution date. The date comes from ESADout_CUFilledPerson/ExecutionDate,
 * falling back to ExecutionDate under the root. With no usable date, Exec returns null and nothing
 * is checked. The dictionary is fetched once for that date, and each BorderCustomsOffice Code is
 * tested with CheckNSI. Each code not found adds one result, with the code put into the message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.029.005.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_029_005_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_029_005_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.029.005.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Если код поста заполнен в графе 29, проверяется на соответствие справочнику таможенных органов и их структурных подразделений, используемому в государстве - члене таможенного союза"; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Код таможни ({0}) на границе (графа 29) не найден в НСИ"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUConsigment/BorderCustomsOffice/Code"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_29_001_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();

            // All BorderCustomsOffice elements are selected, so a declaration listing several
            // border offices gets each one checked.
            var CustomsNodes = nav.Select(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='BorderCustomsOffice']"
            );

            // The filler's date takes precedence. The root-level date is read only when the first
            // path finds no node at all, so a present but empty filler date does not fall back and
            // ends the check below.
            var DateXPath = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']"
            ) ?? nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']"
            );
            if (CustomsNodes!=null)
            {
                DateTime DocumentDate = DateTime.MinValue;

                // A missing or empty date and an unparseable one both end the check with null, the
                // same value a disabled check returns. The caller therefore sees no error, not an
                // empty list.
                if (DateXPath != null && !string.IsNullOrEmpty(DateXPath.Value))
                {
                    // Parsing uses Core.FormatInfo.DateTimeFormat with DateTimeStyles.None, so the
                    // text must match that format's date patterns. DocumentDate keeps MinValue
                    // only until this call succeeds.
                    if (!DateTime.TryParse(DateXPath.Value, Core.FormatInfo.DateTimeFormat, DateTimeStyles.None, out DocumentDate))
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
                //На измененную дату

                sprCustoms sprCustoms = (sprCustoms)AppData.Dictionarys.GetDictionary(14,570, DocumentDate);

                // The iterator starts before its first node, so MoveNext must run before Current
                // is read.
                while (CustomsNodes.MoveNext())
                {
                    var CustomsNode = CustomsNodes.Current.SelectSingleNode("./*[local-name()='Code']");

                    // An office without a Code child is skipped. For example, two offices where
                    // only the second code is unknown give a single result naming that code.
                    if (CustomsNode != null && !sprCustoms.CheckNSI(CustomsNode.Value))
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        result.SetDataFromFunction(typeof(EDT_029_005_00_0));
                        result.Component = "";
                        // The {0} placeholder in Message is replaced with the code that failed the
                        // lookup.
                        result.Message = string.Format(EDT_029_005_00_0.Message, CustomsNode.Value);
                        result.IsListGoodys = false;
                        result.Box = Box.Box_29;
                        results.Add(result);
                    }
                }
            }
            // The list is empty when every code is found or when there are no border offices.
            return results;
        }
    }
}
