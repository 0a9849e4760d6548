/*
 * For goods items shipped without packaging, both the bulk or no-package code and the cargo
 * details in box 31 are required. An item counts as unpackaged when its PakageTypeCode is exactly
 * "0" or "2". For such an item, a missing or empty PackageCode, or a missing CargoInfo element,
 * adds one result with the item's number and TNVED code. Items with any other code, or no code,
 * are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.200.00.2
    /// </summary>
    [ELFunction]
    public static class EDT_031_200_00_2
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_200_00_2; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.200.00.2"; }

        /// <summary>
        /// Описание
        /// </summary>
        public static string Content { get => "Проверяется на заполнение (г31.2 Сведения об упаковке товаров или Сведения о виде груза без упаковки), если Код наличия упаковки товара (XML: элемент \u200B/ESADout_CU\u200B/...\u200B/ESADGoodsPackaging\u200B/PakageTypeCode) равен \'1\'."; }

        /// <summary>
        /// Выводимое сообщение
        /// </summary>
        public static string Message { get => "Дополнительная информация о виде упаковки (графа 31.2) не заполнена"; }

        /// <summary>
        /// Критичность:
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get => ELCriticalLevel.Error; }

        /// <summary>
        /// Целевой элемент
        /// </summary>
        public static string Element { get => "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADGoodsPackaging/CargoInfo + \u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADGoodsPackaging/PackageCode"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_007_Enabled) { return null; }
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
                    var PakageTypeCode = Goodslist.Current.SelectSingleNode(
                        @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='PakageTypeCode']"
                    );

                    //без упаковки: код наличия упаковки равен "0" или "2"
                    var WithOutPakage = PakageTypeCode != null && (PakageTypeCode.Value == "0" || PakageTypeCode.Value == "2");

                    // For example, code "2" with PackageCode filled and no CargoInfo gives an
                    // error, code "0" with both present passes, and code "1" is not checked here.
                    // CargoInfo counts as present even when empty, while PackageCode must have
                    // text.
                    if (WithOutPakage)
                    {
                        //Код навалом или без упаковки
                        var PakageCode = Goodslist.Current.SelectSingleNode(
                             @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='PackageCode']"
                         );
                        //есть
                        bool IsPakageCode = PakageCode != null && !string.IsNullOrEmpty(PakageCode.Value);

                        //наличие доп с ведений
                        var CargoInfo = Goodslist.Current.SelectSingleNode(
                         @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='CargoInfo']");
                        //есть
                        bool IsCargoInfo = CargoInfo != null;

                        //ошибка, если не заполнен код или нет сведений о грузе
                        if (!IsPakageCode || !IsCargoInfo)
                        {
                            // Only one result is added per item, even when both PackageCode and
                            // CargoInfo are missing.
                            ELFunctionResult result = new ELFunctionResult();
                            result.SetDataFromFunction(typeof(EDT_031_200_00_2));
                            result.Component = "";
                            // The helpers read the item's number and TNVED code from the iterator,
                            // which is still on this item.
                            result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                            result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                            result.TNVED = ElUtils.GetTNVED(Goodslist);
                            result.Box = Box.Box_31;
                            results.Add(result);
                        }
                    }
                }
            }
            // The list is empty when every unpackaged item has both parts.
            return results;
        }
    }
}
