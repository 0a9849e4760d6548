/*
 * Container information is required on every goods item when the shipment's ContainerIndicator is
 * "1". A missing indicator, or any other value, returns null and skips the check. Otherwise, each
 * ESADout_CUGoods lacking an ESADContainer child adds one result with the item's number and TNVED
 * code. The content of the container elements is not examined.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.300.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_031_300_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_300_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.300.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Проверяется на заполнение информация о контейнерах (графа 31), если графа 19 равна \"1\""; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Не заполнена информация о контейнерах (графа 31)"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADContainer"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_008_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //Признак контейнерных перевозок
            var ContainerIndicator = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ContainerIndicator']"
            );
            // Null, not an empty list, is returned when the indicator is absent or not exactly
            // "1", so the caller gets the same value as for a disabled check.
            if (ContainerIndicator == null) { return null; }
            //Признак контейнерных перевозок равен '1'
            if(ContainerIndicator.Value!="1") { return null; }
            //Все товары
            var Goodslist= nav.Select(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']"
            );
            if (Goodslist != null)
            {
                while (Goodslist.MoveNext())
                {
                    // Any single ESADContainer child is enough for the item to pass.
                    var ESADContainer = Goodslist.Current.SelectSingleNode(
                        @"./*[local-name()='ESADContainer']"
                    );
                    // For example, with the indicator at "1" and three items of which only the
                    // second lacks a container, one result is added, numbered for the second item.
                    if (ESADContainer == null)
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        result.SetDataFromFunction(typeof(EDT_031_300_00_0));
                        // The item number and TNVED code come from the iterator while it is on
                        // this item.
                        result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                        result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                        result.TNVED = ElUtils.GetTNVED(Goodslist);
                        result.Component = "";
                        result.Box = Box.Box_31;
                        results.Add(result);
                    }
                }

            }
            // The list is empty when all items carry a container element.
            return results;
        }
    }
}
