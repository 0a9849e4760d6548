/*
 * Flags goods items that name a unit of measure in SupplementaryGoodsQuantity but have no usable
 * quantity there, producing one critical box 41_1 result per item. An item is checked only when
 * both its unit code and its GoodsNumeric are non-empty. The quantity counts as unfilled when its
 * element is missing, empty, unparsable in either separator form, or parses to zero. Exec returns
 * null when DT_41_001_Enabled is off or nothing is found.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G41
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G41;
            }
        }
        public static string Code
        {
            get
            {
                return "G41";
                 

            }
        }

        public static string Content
        {
            get
            {
                //Обязательно

                return "Проверка заполниноли кол-во товара в 41 графе";
            }

        }

        public static string Message
        {
            get
            {
                return "Не заполнено количество товара (левый подраздел графы 41) в товаре {0}";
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
                return "/ESADout_CUConsigment/ESADout_CUGoods/SupplementaryGoodsQuantity/GoodsQuantity";
            }
        }



        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // 001.001 – проверка заполненности кол-ва в 41ой графе
            if (!LocalFLKConfig.DT_41_001_Enabled)
                return null;

            var gs = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            var ls = new List<ELFunctionResult>();

            while (gs.MoveNext())
            {
                var an_GoodsNumeric = gs.Current.SelectSingleNode("./*[local-name()='GoodsNumeric']");
                var an_GoodsQuantity = gs.Current.SelectSingleNode("./*[local-name()='SupplementaryGoodsQuantity']/*[local-name()='GoodsQuantity']");
                var an_MeasureUnitQualifierCode = gs.Current.SelectSingleNode("./*[local-name()='SupplementaryGoodsQuantity']/*[local-name()='MeasureUnitQualifierCode']");

                // Если есть единица измерения, то нужно проверить заполинели ли количество товара в графе 41
                if ((an_MeasureUnitQualifierCode != null) && !string.IsNullOrEmpty(an_MeasureUnitQualifierCode.Value)&& (an_GoodsNumeric != null) && !string.IsNullOrEmpty(an_GoodsNumeric.Value)) 
                {
                    // fail records a missing element or text that neither parse attempt accepts.
                    // In those cases GoodsQuantity is left at 0.
                    decimal GoodsQuantity = (decimal)0;
                    bool fail = false;
                    if (an_GoodsQuantity != null)
                    {
                        // This TryParse overload uses the current culture, so the text is tried
                        // first with '.' replaced by ',' and then with ',' replaced by '.'. For
                        // example, under a culture whose decimal separator is ',', "12.5" becomes
                        // "12,5" and parses as 12.5.
                        if (!decimal.TryParse(an_GoodsQuantity.Value.Replace(".", ","), out GoodsQuantity))
                        {
                            if (!decimal.TryParse(an_GoodsQuantity.Value.Replace(",", "."), out GoodsQuantity))
                            {
                                fail = true;
                            }
                        }
                    }
                    else
                    {
                        fail = true;
                    }
                    // The || chain evaluates left to right, so when the element is absent, fail is
                    // true and .Value is never read. Otherwise a quantity that parsed to zero,
                    // such as "0,000", is reported as unfilled as well.
                    if (fail || string.IsNullOrEmpty(an_GoodsQuantity.Value) || GoodsQuantity == 0)
                        {
                            // The result is built directly, without SetDataFromFunction. Message
                            // and Component both carry the item number, and severity is set
                            // explicitly to Critical.
                            ELFunctionResult result = new ELFunctionResult
                            {   
                                Message = "Не заполнено количество товара (левый подраздел графы 41) в товаре " + an_GoodsNumeric.Value,
                                GoodyNum = Int32.Parse(an_GoodsNumeric.Value), CriticalLevel = ELCriticalLevel.Critical, Component = "Не заполнено количество товара (левый подраздел графы 41) в товаре " + an_GoodsNumeric.Value,
                                Box = Box._41_1
                            };
                            ls.Add(result);
                        }
                }
                
            }
            if (!ls.Any())
                return null;
            else
                return ls;
        }

     

    }
}
