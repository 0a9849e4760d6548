/*
 * Packaging details for box 31.2 are required on each goods item whose packaging presence code is
 * "1". Each ESADout_CUGoods is visited and its PakageTypeCode is compared with "1" as a string. An
 * item with that code but no PackingInformation element under its ESADGoodsPackaging adds one
 * result with the item's number and TNVED code. Items with another code, or no code, are not
 * checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    /// <summary>
    /// EDT.031.200.00.0
    /// </summary>
    [ELFunction]
    public static class EDT_031_200_00_0
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public static ELFunctionsID ID { get => ELFunctionsID.EDT_031_200_00_0; }

        /// <summary>
        /// Код
        /// </summary>
        public static string Code { get => "EDT.031.200.00.0"; }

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
        public static string Element { get => "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADGoodsPackaging/PackingInformation"; }

        /// <summary>
        /// Функция проверки
        /// </summary>
        /// <param name="doc">Декларация</param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Режим тестирования
            if (!LocalFLKConfig.DT_31_006_Enabled) { return null; }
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
                    // The comparison is exact, so a missing code, or a code with extra spaces,
                    // does not count as "1".
                    bool IsType1 = PakageTypeCode != null && PakageTypeCode.Value=="1";

                    // The path matches PackingInformation under every ESADGoodsPackaging child of
                    // the item, so one such element anywhere under the item satisfies the rule.
                    var PackingInformation = Goodslist.Current.Select(
                        @"./*[local-name()='ESADGoodsPackaging']/*[local-name()='PackingInformation']"
                    );

                    if (IsType1)
                    {
                        // Count gives the number of matching nodes. Zero means the item has no
                        // packaging details; the content of the elements found is not examined.
                        if(PackingInformation==null || PackingInformation.Count==0)
                        {
                            ELFunctionResult result = new ELFunctionResult();
                            result.SetDataFromFunction(typeof(EDT_031_200_00_0));
                            result.Component = "";
                            result.IsListGoodys = ElUtils.IsListGoodys(Goodslist);
                            // GoodyNum and GetTNVED read from the iterator positioned on this
                            // item.
                            result.GoodyNum = ElUtils.GoodyNum(Goodslist, "GoodsNumeric");
                            result.TNVED = ElUtils.GetTNVED(Goodslist);
                            result.Box = Box.Box_31;
                            results.Add(result);
                        }
                    }
                }
            }
            // The list holds one result per item with code "1" and no packaging details.
            return results;
        }
    }
}
