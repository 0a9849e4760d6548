/*
 * The customs office code of the goods location in box 30 is checked against the customs
 * dictionary valid on the declaration's execution date. The date is chosen as in the box 29 check:
 * the ESADout_CUFilledPerson date first, then the root ExecutionDate. When the date is missing,
 * empty or unparseable, Exec returns null and no check is made. Each ESADout_CUGoodsLocation's
 * CustomsOffice value is tested with CheckNSI, and every code not found adds a result naming it.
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
    /// EDT.030.172.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_030_172_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_030_172_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.030.172.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Если код таможенного органа в графе 30 заполнен, то проверяется по национальному справочнику таможенных органов и их структурных подразделений государства члена - Таможенного союза"; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Код ТО ({0}) склада получателя (графа 30 \"Местонахождение товаров\") не найден в НСИ"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoodsLocation\u200B/CustomsOffice"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_30_001_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();

            // Goods location elements are selected rather than the office codes themselves; the
            // CustomsOffice child of each location is read inside the loop.
            var CustomsNodes = nav.Select(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoodsLocation']"
            );

            // The ?? falls back to the root-level date only when the filler's date node is absent.
            // An empty filler date does not trigger the fallback and ends the check below.
            var DateXPath = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']"
            ) ?? nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']"
            );

            if (CustomsNodes != null)
            {
                DateTime DocumentDate = DateTime.MinValue;

                // As in the border office check, having no date returns null rather than an empty
                // list.
                if (DateXPath != null && !string.IsNullOrEmpty(DateXPath.Value))
                {
                    // The date is parsed with Core.FormatInfo.DateTimeFormat. A badly formatted
                    // date returns null, so this check then reports nothing.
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

                sprCustoms sprCustoms = (sprCustoms)AppData.Dictionarys.GetDictionary(14, DocumentDate);

                // Dictionary 14 was requested through the overload that takes only the date, while
                // the box 29 check also passes 570. The loop then visits each goods location in
                // document order.
                while(CustomsNodes.MoveNext())
                {
                    var CustomsNode = CustomsNodes.Current.SelectSingleNode("./*[local-name()='CustomsOffice']");

                    // Locations without a CustomsOffice child are skipped. A present but empty
                    // CustomsOffice is still passed to CheckNSI.
                    if (CustomsNode != null && !sprCustoms.CheckNSI(CustomsNode.Value))
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        result.SetDataFromFunction(typeof(EDT_030_172_00_0));
                        result.Component = "";
                        // The failing code replaces {0}, so two locations with unknown codes give
                        // two results, each naming its own code.
                        result.Message = string.Format(EDT_030_172_00_0.Message, CustomsNode.Value);
                        result.IsListGoodys = false;
                        result.Box = Box.Box_30;
                        results.Add(result);
                    }

                }
                
            }
            // An empty list means every location code was found or there was no location.
            return results;
        }
    }
}
