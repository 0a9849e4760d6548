/*
 * The DeliveryTime element is required on every goods item when the border transport mode code is
 * 71 or 72 and the declaration kind is ПДТ, ВТД or ПВД. Both conditions are exact string
 * comparisons of single document-level values. The goods items are then walked one by one. Each
 * item without DeliveryTime adds a result for box 31 subfield 7, with the item's number and TNVED
 * code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.091.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_031_091_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_091_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.091.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Проверяется на заполнение реквизит \"Поставка в течение\" (графа 31, под номером 7), если графа 7 равна \"ПДТ\", \"ВТД\", \"ПВД\" и графа 25 равна \"71\", \"72\""; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Реквизит \"Поставка в течение\" (графа 31, под номером 7) не заполнен"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods\u200B/DeliveryTime"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_017_Enabled) { return null; }
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //способ перемещения через границу
            var TransportMode = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ESADout_CUBorderTransport']/*[local-name()='TransportModeCode']"
            );
            // способ перемещения через границу либо 71, либо 72 
            if (!(TransportMode==null?false: (TransportMode.Value == "71" || TransportMode.Value== "72"))) { return null; }

            //вида декларации
            var DeclarationKind = nav.SelectSingleNode(
                @"/*[local-name()='ESADout_CU']/*[local-name()='DeclarationKind']"
            );
            // вида декларации либо ПДТ, ВТД, ПВД 
            if (DeclarationKind!=null?(DeclarationKind.Value=="ПДТ" || DeclarationKind.Value=="ВТД" || DeclarationKind.Value=="ПВД"):false)
            {
                // This is reached only after both gates have passed. A missing TransportModeCode,
                // or any value other than 71 or 72, has already returned null. A declaration kind
                // outside the three values skips this block and returns an empty list. For
                // example, 71 with ВТД enters here, 71 with any other kind returns an empty list,
                // and 30 with ВТД returns null.
                var Goodslist = nav.Select(
                    @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']"
                );
                if (Goodslist != null)
                {
                    while (Goodslist.MoveNext())
                    {
                        // DeliveryTime is looked for as a direct child of the goods item.
                        var DeliveryTime = Goodslist.Current.SelectSingleNode(
                            @"./*[local-name()='DeliveryTime']"
                        );

                        // Only the presence of the element is tested, so an empty DeliveryTime
                        // element passes.
                        if (DeliveryTime == null)
                        {
                            ELFunctionResult result = new ELFunctionResult();
                            result.SetDataFromFunction(typeof(EDT_031_091_00_0));
                            // The item number and TNVED code are taken through the iterator while
                            // it is positioned on the current item, before it moves on.
                            result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                            result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                            result.TNVED = ElUtils.GetTNVED(Goodslist);
                            result.Component = "";
                            result.Box = Box.Box_31_7;
                            results.Add(result);
                        }
                    }
                }
            }
            // The list holds one result per item lacking DeliveryTime.
            return results;
        }
    }
}
