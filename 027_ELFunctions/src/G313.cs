/*
 * For each goods item, compares the declared container quantity with the number of container
 * numbers listed. One soft result is added per goods item that lists fewer numbers than its
 * quantity. The goods number, list flag and commodity code come from ElUtils. Exec returns null
 * both when its flag is off and when no goods item is flagged.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using Core;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    [ELFunctionAttribute()]
    public static class G313
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_31_003;
            }
        }
        public static string Code
        {
            get
            {
                return "G313";
            }
        }

        public static string Content
        {
            get
            {
                return "Проверка графы г31.3";
            }
        }

        public static string Message
        {
            get
            {
                return "Количество контейнеров не соответствует информации о номерах контейнеров";
            }
        }

        public static BrokerDataClasses.ELCriticalLevel CriticalLevel
        {
            get
            {
                return BrokerDataClasses.ELCriticalLevel.clSoft;
            }
        }

        public static string Element
        {
            get
            {
                return "";
            }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // проверка по ФЛК
            if (!LocalFLKConfig.DT_31_003_Enabled)
                return null;

            List<ELFunctionResult> retVal = new List<ELFunctionResult>();

            XPathNodeIterator goodyIterator = doc.CreateNavigator().Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (goodyIterator != null)
            {
                while (goodyIterator.MoveNext())
                {
                    // нужно найти кол-во контейнеров и кол-во контейнеров по факту
                    XPathNavigator containerCountForGoods = goodyIterator.Current.SelectSingleNode("./*[local-name()='ESADContainer']/*[local-name()='ContainerQuantity']");
                    // The quantity defaults to 0, and a quantity of 0 disables the comparison for
                    // this goods item.
                    int containerCount = 0;
                    // такого узла может и не быть
                    if (containerCountForGoods != null)
                    {
                        // A value that is not an integer also leaves containerCount at 0, so such
                        // goods are never flagged.
                        if (!string.IsNullOrEmpty(containerCountForGoods.Value) && containerCountForGoods.Value.Trim() != "")
                            int.TryParse(containerCountForGoods.Value, out containerCount);
                    }

                    int goodyNUM = 0;
                    XPathNavigator goodyNum = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsNumeric']");
                    // может и не быть - parent.position
                    if (goodyNum != null)
                    {
                        if (!string.IsNullOrEmpty(goodyNum.Value) && goodyNum.Value.Trim() != "")
                            int.TryParse(goodyNum.Value, out goodyNUM);
                    }

                    // найдем фактическое иол-во контейнеров
                    XPathNodeIterator containerNumbers = goodyIterator.Current.Select("./*[local-name()='ESADContainer']/*[local-name()='ContainerNumber']");
                    // All ContainerNumber elements under all ESADContainer children of this goods
                    // item are counted. The quantity above is taken from the first
                    // ContainerQuantity found.
                    int containerNumbers_count = 0;
                    if (containerNumbers != null)
                        containerNumbers_count = containerNumbers.Count;

                    // если кол-во контейнеров по товару не 0 и номеров контейнеров меньше
                    if (containerCount > 0 && containerNumbers_count < containerCount)
                    {
                        // Example: quantity 3 with two numbers is flagged. Quantity 2 with three
                        // numbers is not, because only too few numbers count as a mismatch.
                        ELFunctionResult functionResult = new ELFunctionResult();
                        functionResult.SetDataFromFunction(typeof(G313));
                        functionResult.Component = "";
                        // The per-result message is set explicitly and matches the text of the
                        // Message property.
                        functionResult.Message = "Количество контейнеров не соответствует информации о номерах контейнеров";
                        functionResult.GoodyNum = ElUtils.GoodyNum(goodyIterator);
                        functionResult.IsListGoodys = ElUtils.IsListGoodys(goodyIterator);
                        functionResult.TNVED = ElUtils.GetTNVED(goodyIterator);

                        functionResult.Box = BrokerDataClasses.Box.Box_36;
                        retVal.Add(functionResult);
                    }
                }
            }

            // An empty list is turned into null, so callers of this check see null for "nothing
            // found".
            if (retVal.Count > 0)
                return retVal;
            else
                return null;
        }
    }
}
