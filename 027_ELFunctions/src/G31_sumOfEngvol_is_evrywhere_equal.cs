/*
 * Checks each goods item's total engine volume, summed over its GoodsAutomobile entries, against
 * the payment calculations in box 47 and the supplementary quantity in box 31. For each item Exec
 * adds up EngineVolumeQuanity over all vehicles. When that sum is non-zero, it walks the
 * ESADout_CUCustomsPaymentCalculation entries; every entry with qualifier 111 and weighting factor
 * 1 must have a TaxBase whose text equals the sum, or it is reported as mismatched or empty. If at
 * least one such payment exists, SupplementaryGoodsQuantity1 must also carry unit 111 and the same
 * sum. Every finding goes to box 47_6 with its own message. Exec returns an empty list when
 * nothing is found, and null only when both switches are off.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G31_sumOfEngvol_is_evrywhere_equal
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G31_sumOfEngvol_is_evrywhere_equal;
            }
        }
        public static string Code
        {
            get
            {
                return "G31_sumOfEngvol_is_evrywhere_equal";
                 

            }
        }

        public static string Content
        {
            get
            {
                //Обязательно

                return "Сумма объемов двигателей для товара, отличаеться от суммы в 47 графе";
            }

        }

        public static string Message
        {
            get
            {
                return "Возможные сообщения:\r\nДля товара {0} не совпадает основа начисления в гр.47 и объем двигателя из 31.1 графы (сумма объемов)  для кода платежа {1}. Сделайте пересчет гр.47\r\nДля товара {0} не заполена основа начисления (в см3 из 31.1 графы) в гр.47 для кода платежа {1}. Сделайте пересчет гр.47\r\nДля товара {0} гр.31.1Не совпадает (не заполнено) сумма объемов двигателей в поле \"Рабочий объем двиг-дя (куб.см.)\" с суммой объемов двигателей в поле \"ед.изменения отличная от основной и дополнительной\". Сделайте пересчет гр. 47";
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
                return "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods\u200B/CUESADDeliveryTerms";
            }
        }



        /// <summary>
        /// The check is skipped only when both the DT_47_006 and DT_31_018 switches are off. Either
        /// switch alone enables all three sub-checks below.
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // 001.006 - проверка по ПП2451 от 08.02.2016 Приказ ФТС №2657
            if (!LocalFLKConfig.DT_47_006_Enabled && !LocalFLKConfig.DT_31_018_Enabled)
                return null;

            var gs = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            var ls = new List<ELFunctionResult>();
            while (gs.MoveNext())
            {
                // список товаров для автотехники
                var Automobiles = gs.Current.Select("./*[local-name()='GoodsAutomobile']");
                // список кодов оплаты
                var Payments = gs.Current.Select("./*[local-name()='ESADout_CUCustomsPaymentCalculation']");
                var an_GoodsNumeric = gs.Current.SelectSingleNode("./*[local-name()='GoodsNumeric']");
                // The item number stays 0 when GoodsNumeric is missing or not an integer, and
                // results then report item 0. This value is used directly instead of going through
                // ElUtils.GoodyNum.
                Int32 iGoodsNumeric = 0;
                if ((an_GoodsNumeric != null) && !string.IsNullOrEmpty(an_GoodsNumeric.Value))
                {
                    Int32.TryParse(an_GoodsNumeric.Value, out iGoodsNumeric);
                }
                // сумма объемов двигателей по списку автотехники
                int SumOfEngvolumequa = 0;
                // Each vehicle adds its engine volume. A missing, empty or non-integer value adds
                // 0, so volumes 1998, blank and 2494 sum to 4492.
                while (Automobiles.MoveNext())
                {
                    var an_EngineVolumeQuanity = Automobiles.Current.SelectSingleNode("./*[local-name()='EngineVolumeQuanity']");
                    int iEngineVolumeQuanity = 0;
                    if ( an_EngineVolumeQuanity != null &&  !string.IsNullOrEmpty(an_EngineVolumeQuanity.Value))
                    {
                        Int32.TryParse(an_EngineVolumeQuanity.Value, out iEngineVolumeQuanity);
                    }
                    SumOfEngvolumequa = SumOfEngvolumequa + iEngineVolumeQuanity;
                }
                // A zero sum skips both the box 47 and box 31 checks for the item. This covers
                // items with no vehicles and items whose volumes are all unparsable.
                if (SumOfEngvolumequa != 0)
                {
                    bool sumPayment = false;

                    // сумма объемов двигателей по кодам оплаты находиться в граве 47!
                    // Есть ли код оплаты с кодом расчетной единицы 111 (куб.см.)
                    while (Payments.MoveNext())
                    {
                        var an_RateQC = Payments.Current.SelectSingleNode("./*[local-name()='RateTNVEDQualifierCode']");
                        var an_WeightingFactor = Payments.Current.SelectSingleNode("./*[local-name()='WeightingFactor']");
                        var an_PaymentModeCode = Payments.Current.SelectSingleNode("./*[local-name()='PaymentModeCode']");
                        // Both qualifiers are compared as exact strings, so texts such as "0111"
                        // or "1.0" do not match and that payment is ignored entirely.
                        if ((an_RateQC != null) && !string.IsNullOrEmpty(an_RateQC.Value)
                            && (an_RateQC.Value == "111")
                            && (an_WeightingFactor != null) && !string.IsNullOrEmpty(an_WeightingFactor.Value)
                            && (an_WeightingFactor.Value == "1")
                            )
                        {
                            // есть!
                            sumPayment = true;
                            // sumPayment is set before TaxBase is examined, so a matching payment
                            // with an empty base still triggers the box 31 check below.
                            var an_SumEngVol = Payments.Current.SelectSingleNode("./*[local-name()='TaxBase']");
                            if ((an_SumEngVol != null) && !string.IsNullOrEmpty(an_SumEngVol.Value))
                            {
                                // TaxBase text is compared with the integer sum's ToString. A base
                                // written as "4492.00" against a sum of 4492 is therefore treated
                                // as a mismatch and reported.
                                if (!an_SumEngVol.Value.Equals(SumOfEngvolumequa.ToString()))
                                {
                                    // IsListGoodys and TNVED are read from gs, which is still on
                                    // this item; the nested Payments iterator never moves gs.
                                    ELFunctionResult result = new ELFunctionResult
                                    {
                                        GoodyNum = iGoodsNumeric,
                                        IsListGoodys = ElUtils.IsListGoodys(gs),
                                        TNVED = ElUtils.GetTNVED(gs)
                                    };
                                    result.SetDataFromFunction(typeof(G31_sumOfEngvol_is_evrywhere_equal));
                                    result.Component = "";
                                    // A missing or empty PaymentModeCode shows as "????" in the
                                    // text. The message is assigned after SetDataFromFunction, so
                                    // this text is what the result finally carries.
                                    result.Message = "Для товара " + iGoodsNumeric.ToString() + " не совпадает основа начисления в гр.47 и объем двигателя из 31.1 графы (сумма объемов)  для кода платежа " + ((an_PaymentModeCode != null) && !string.IsNullOrEmpty(an_PaymentModeCode.Value) ? an_PaymentModeCode.Value : "????") + ". Сделайте пересчет гр.47";

                                    
                                    result.Box = Box._47_6;
                                    ls.Add(result);
                                }
                            }
                            else
                            {
                                // Reached when the matching payment has no TaxBase element or an
                                // empty one. Every such payment adds its own result, so several
                                // can appear for one item.
                                ELFunctionResult result = new ELFunctionResult
                                {
                                    GoodyNum = iGoodsNumeric,
                                    IsListGoodys = ElUtils.IsListGoodys(gs),
                                    TNVED = ElUtils.GetTNVED(gs)
                                };
                                result.SetDataFromFunction(typeof(G31_sumOfEngvol_is_evrywhere_equal));
                                result.Component = "";
                                result.Message = "Для товара " + iGoodsNumeric.ToString() + " не заполена основа начисления (в см3 из 31.1 графы) в гр.47 для кода платежа " + ((an_PaymentModeCode != null) && !string.IsNullOrEmpty(an_PaymentModeCode.Value) ? an_PaymentModeCode.Value : "????") + ". Сделайте пересчет гр.47";
                                result.Box = Box._47_6;
                                ls.Add(result);
                            }
                        }
                    }

                    // 31.1 - сумма объемов двигателей в поле "ед.изменения" отличном от основной и доп.единицы
                    if (sumPayment)
                    {
                        // Both values come from the first SupplementaryGoodsQuantity1 element. One
                        // result covers every failure case: a missing or non-"111" unit, or a
                        // quantity text that differs from the sum.
                        var gSupplementaryGoodsQuantity = gs.Current.SelectSingleNode("./*[local-name()='SupplementaryGoodsQuantity1']/*[local-name()='GoodsQuantity']");
                        var gMeasureUnitQualifierCode = gs.Current.SelectSingleNode("./*[local-name()='SupplementaryGoodsQuantity1']/*[local-name()='MeasureUnitQualifierCode']");
                        if((gMeasureUnitQualifierCode == null )
                            || string.IsNullOrEmpty(gMeasureUnitQualifierCode.Value)
                            || ( gMeasureUnitQualifierCode.Value != "111" )
                            || (gSupplementaryGoodsQuantity == null )
                            || string.IsNullOrEmpty(gSupplementaryGoodsQuantity.Value)
                            || (gSupplementaryGoodsQuantity.Value != SumOfEngvolumequa.ToString())
                            )
                        {
                            ELFunctionResult result = new ELFunctionResult
                            {
                                GoodyNum = iGoodsNumeric,
                                IsListGoodys = ElUtils.IsListGoodys(gs),
                                TNVED = ElUtils.GetTNVED(gs)
                            };
                            result.SetDataFromFunction(typeof(G31_sumOfEngvol_is_evrywhere_equal));
                            result.Component = "";
                            result.Message = "Для товара " + iGoodsNumeric.ToString() + " гр.31.1Не совпадает (не заполнено) сумма объемов двигателей в поле \"Рабочий объем двиг-дя (куб.см.)\" с суммой объемов двигателей в поле \"ед.изменения отличная от основной и дополнительной\". Сделайте пересчет гр. 47";
                            result.Box = Box._47_6;
                            ls.Add(result);
                        }
                    }

                }
            }

            return ls;
        }

    }
}
