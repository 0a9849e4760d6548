/*
 * Delivery terms are required on each goods item when the shipment-level DeliveryPlace in box 20
 * reads exactly "РАЗНЫЕ". The value is compared as a case-sensitive string, so any other text, or
 * a missing element, leads to an empty list. Otherwise, each ESADout_CUGoods without a
 * CUESADDeliveryTerms child adds a result with the item's number and TNVED code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.500.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_031_500_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_500_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.500.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Условия поставки по товару проверяются на заполнение в случае когда в 20 графе указаны \"РАЗНЫЕ\""; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Не заполнены условия поставки по товару (графа 31/5)"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods\u200B/CUESADDeliveryTerms"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_009_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //реквизиты поставки товаров
            var DeliveryPlace = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='CUESADDeliveryTerms']/*[local-name()='DeliveryPlace']"
            );
            //РАЗНЫЕ указаны
            if (DeliveryPlace != null ? DeliveryPlace.Value == "РАЗНЫЕ" : false)
            {
                // Goods items are selected only when the shipment-level place is "РАЗНЫЕ"; with a
                // single shared place the items need no terms of their own.
                var Goodslist = nav.Select(
                    @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']"
                );

                if (Goodslist != null)
                {
                    while (Goodslist.MoveNext())
                    {
                        var CUESADDeliveryTerms = Goodslist.Current.SelectSingleNode(
                            @"./*[local-name()='CUESADDeliveryTerms']"
                        );
                        // Only the presence of the element is checked; an empty
                        // CUESADDeliveryTerms element passes.
                        if (CUESADDeliveryTerms == null)
                        {
                            ELFunctionResult result = new ELFunctionResult();
                            result.SetDataFromFunction(typeof(EDT_031_500_00_0));
                            // The helpers take the iterator positioned on the failing item, so
                            // they are called before the next MoveNext.
                            result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                            result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                            result.TNVED = ElUtils.GetTNVED(Goodslist);
                            result.Component = "";
                            result.Box = Box.Box_31;
                            results.Add(result);
                        }
                    }
                }
            }
            // The list is empty when the place is not "РАЗНЫЕ" or every item has its own terms;
            // null comes only from the disabled flag.
            return results;
        }
    }
}
