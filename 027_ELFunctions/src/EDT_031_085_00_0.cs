/*
 * Each goods item is checked so that the packaging presence code in box 31 is filled whenever a
 * package quantity is filled. Each ESADout_CUGoods is visited and its PakageTypeCode and
 * PakageQuantity under ESADGoodsPackaging are read. An item with a non-empty quantity but a
 * missing or empty type code adds one result carrying the item's number and TNVED code. Items
 * without a quantity are not checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.085.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_031_085_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_085_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.085.00.0"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Проверяется на заполнение, если заполнено кол-во мест (XML: узел \u200B/ESADout_CU\u200B/...\u200B/ESADGoodsPackaging\u200B/PakageQuantity)."; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Не заполнен код наличия упаковки (графа 31)"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "\u200B\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADGoodsPackaging/PakageTypeCode"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_005_Enabled) { return null; }
            // Навигатор текущего XPath-документа
            var nav = doc.CreateNavigator();
            //все товары
            var Goodslist = nav.Select(
                @"/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']"
            );
            // Результат работы функции
            var results = new List<ELFunctionResult>();
            if (Goodslist != null)
            {
                while (Goodslist.MoveNext())
                {
                    // SelectSingleNode returns the first matching node, so if an item has several
                    // ESADGoodsPackaging elements, only the first PakageTypeCode found in document
                    // order is used.
                    var PakageTypeCode = Goodslist.Current.SelectSingleNode(
                        @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='PakageTypeCode']"
                    );

                    var PakageQuantity = Goodslist.Current.SelectSingleNode(
                        @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='PakageQuantity']"
                    );

                    // A present element with empty text counts as not filled, the same as a
                    // missing element.
                    bool HasPakageTypeCode = PakageTypeCode != null && !string.IsNullOrEmpty(PakageTypeCode.Value);

                    // The quantity is tested only for non-empty text, not as a number, so a
                    // quantity of "0" still requires the type code.
                    if (PakageQuantity != null && !string.IsNullOrEmpty(PakageQuantity.Value) && !HasPakageTypeCode)
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        result.SetDataFromFunction(typeof(EDT_031_085_00_0));
                        result.Component = "";
                        // The helpers receive the iterator itself while its Current is this item,
                        // so they must be called before the next MoveNext. GoodyNum is given the
                        // element name GoodsNumeric.
                        result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                        result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                        result.TNVED = ElUtils.GetTNVED(Goodslist);
                        result.Box = Box.Box_31;
                        results.Add(result);
                    }
                }
            }
            // The list holds one result per failing item and is empty when none fail.
            return results;
        }
    }
}
