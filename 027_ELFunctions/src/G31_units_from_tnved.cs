/*
 * Reports goods items whose group quantity is a positive number but carries no unit code,
 * producing box 31 results. It applies only to declarations dated on or after the cutoff held in
 * dt_20082013. Exec takes the execution date from the filler block or, failing that, the root
 * element, and returns an empty list when neither element exists. When the date text does not
 * parse, the machine's current time is compared with the cutoff instead. Exec returns null only
 * when DT_31_014_Enabled is off; otherwise it always returns a list, which may be empty.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Ошибка: ЭТД - декларация таможенная:
    /// В графе 31 неверно выбран код единицы измерения, отличной от основной и дополнительной.
    /// Код EDT.031.092.00.1
    /// </summary>
    [ELFunctionAttribute]
    public static class G31_units_from_tnved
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
                return "EDT.031.092.00.1";
                 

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
                return "Возможные сообщения:\r\nВ графе 31 неверно выбран код единицы измерения, отличной от основной и дополнительной. Код единицы измерения должен быть - {0}\r\nв гр.31.1. (описание и характеристика товара) для поля \"Количество\" - не заполнен код единицы измерения";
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


        /// <summary>
        /// Список кодов единиц измерения по ТНВЭД
        /// </summary>
        private struct CodeByTnved
        {
            /// <summary>
            /// Код ТНВЭД
            /// </summary>
            public string Tnved;

            /// <summary>
            /// Код единицы измерения в графе 31
            /// </summary>
            public string Code;
        }



        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_31_014_Enabled)
                return null;
               

            List<ELFunctionResult> ls = new List<ELFunctionResult>();
            // The cutoff is rebuilt on each call. Execution dates strictly before it end the check
            // with no results, and the cutoff day itself is checked.
            DateTime dt_20082013 = new DateTime(2013, 8, 20);
            var n = doc.CreateNavigator();
            
            var dExecutionDate = n.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']")
                                  ?? n.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");

            if (dExecutionDate == null)
                return ls;

            DateTime dt;
            // TryParse uses the current culture. If the text cannot be parsed, DateTime.Now is
            // compared with the cutoff instead, so declarations with malformed dates are checked
            // whenever the clock is past the cutoff.
            if (dExecutionDate.Value != null && DateTime.TryParse(dExecutionDate.Value, out dt))
            {
                if (dt < dt_20082013)
                    return ls;
            }
            else
            {
                if (DateTime.Now < dt_20082013)
                    return ls;
            }

            var goodsShipments = n.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            while (goodsShipments.MoveNext())
            {
                var goodsQuantity = goodsShipments.Current.SelectSingleNode("./*[local-name()='GoodsGroupDescription']/*[local-name()='GoodsGroupInformation']/*[local-name()='GoodsGroupQuantity']/*[local-name()='GoodsQuantity']");
                var goodsQuantityMeasure = goodsShipments.Current.SelectSingleNode("./*[local-name()='GoodsGroupDescription']/*[local-name()='GoodsGroupInformation']/*[local-name()='GoodsGroupQuantity']/*[local-name()='MeasureUnitQualifierCode']");
                // Items whose quantity is missing, empty or unparsable are skipped. Unlike
                // G31_units, this class has no report for a unit code given without a quantity.
                if (goodsQuantity != null && !string.IsNullOrEmpty(goodsQuantity.Value))
                {
                    decimal count = 0;
                    // Only positive quantities count, fractional ones included; a zero quantity
                    // does not trigger the missing-unit message.
                    if (decimal.TryParse(goodsQuantity.Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out count) && count > 0)
                    {
                        // A unit element that is present but empty counts the same as a missing
                        // one.
                        if ((goodsQuantityMeasure == null) || string.IsNullOrEmpty(goodsQuantityMeasure.Value))
                        {
                            // SetDataFromFunction is not called. The message is set explicitly,
                            // and the number, list flag and TN VED code come from the iterator's
                            // current goods node.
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
            }
            return ls;
        }
        

    }
}
