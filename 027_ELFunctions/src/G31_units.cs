/*
 * Checks the quantity block in each goods item's group description for a quantity given without a
 * unit code, or a unit code given without a quantity. Each case produces a box 31 result with its
 * own message. Only the first GoodsGroupInformation/GoodsGroupQuantity match of each item is
 * examined, because SelectSingleNode returns the first node in document order. Exec runs under
 * DT_31_014_Enabled, and when enabled it returns an empty list rather than null if nothing is
 * found.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G31_units
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G31_units;
            }
        }
        public static string Code
        {
            get
            {
                return "G31_1";
                 

            }
        }

        public static string Content
        {
            get
            {
                //Обязательно

                return "Внимание! Товар № . В графе 31 неверно выбран код единицы измерения, отличной от основной и дополнительной.";
            }

        }

        public static string Message
        {
            get
            {
                return "Возможные сообщения:\r\nв гр.31.1. (описание и характеристика товара) для поля \"Количество\" - не заполнен код единицы измерения\r\nв гр.31.1. (описание и характеристика товара) для поля \"Количество\" - не заполнено количество товара";
            }

        }

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                //Обязательно 
                return ELCriticalLevel.Critical;
            }

        }

        public static string Element
        {
            get
            {
                //Обязательно
                return "/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods\u200B/DeliveryTimeEND";
            }
        }

     


        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_31_014_Enabled)
                return null;

            List<ELFunctionResult> ls = new List<ELFunctionResult>();

            var goodsShipments = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            while (goodsShipments.MoveNext())
            {
                var goodsQuantity = goodsShipments.Current.SelectSingleNode("./*[local-name()='GoodsGroupDescription']/*[local-name()='GoodsGroupInformation']/*[local-name()='GoodsGroupQuantity']/*[local-name()='GoodsQuantity']");
                var goodsQuantityMeasure = goodsShipments.Current.SelectSingleNode("./*[local-name()='GoodsGroupDescription']/*[local-name()='GoodsGroupInformation']/*[local-name()='GoodsGroupQuantity']/*[local-name()='MeasureUnitQualifierCode']");
                // A filled quantity that fails to parse, or is zero or negative, raises nothing
                // here. Because the element is filled, the second branch below is skipped too, so
                // such an item yields no result at all.
                if (goodsQuantity != null && !string.IsNullOrEmpty(goodsQuantity.Value))
                {
                    decimal count = 0;
                    // NumberStyles.Number with the invariant culture takes '.' as the decimal
                    // point and ',' as a group separator. For example, "2,5" parses as 25 and
                    // "1e3" fails.
                    if (decimal.TryParse(goodsQuantity.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out count) && count > 0)
                    {
                        if ((goodsQuantityMeasure == null) || string.IsNullOrEmpty(goodsQuantityMeasure.Value))
                        {
                            // This method never calls SetDataFromFunction, so each result holds
                            // only the fields assigned below.
                            ELFunctionResult result = new ELFunctionResult();
                            result.IsListGoodys = ElUtils.IsListGoodys(goodsShipments);
                            result.GoodyNum = ElUtils.GoodyNum(goodsShipments, "GoodsNumeric");
                            result.TNVED = ElUtils.GetTNVED(goodsShipments);
                            result.Message = "в гр.31.1. (описание и характеристика товара) для поля \"Количество\" - не заполнен код единицы измерения";
                            result.Component = "";
                            result.Box = Box._31;
                            ls.Add(result);
                        }
                    }
                }

                // The two branches exclude each other, so an item yields at most one result. This
                // branch handles a filled unit code with a missing or empty quantity.
                if ((goodsQuantity== null) || string.IsNullOrEmpty(goodsQuantity.Value))
                {
                    if ((goodsQuantityMeasure != null) && !string.IsNullOrEmpty(goodsQuantityMeasure.Value))
                    {
                        ELFunctionResult result = new ELFunctionResult();
                        result.IsListGoodys = ElUtils.IsListGoodys(goodsShipments);
                        result.GoodyNum = ElUtils.GoodyNum(goodsShipments, "GoodsNumeric");
                        result.TNVED = ElUtils.GetTNVED(goodsShipments);
                        result.Message = "в гр.31.1. (описание и характеристика товара) для поля \"Количество\" - не заполнено количество товара";
                        result.Component = "";
                        result.Box = Box._31;
                        ls.Add(result);
                    }
                 }
            }

            return ls;
        }

    }
}
