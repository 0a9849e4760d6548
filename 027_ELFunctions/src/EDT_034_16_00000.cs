/*
 * Compares the origin countries of the goods items (column 34) with the shipment-level origin
 * country name (column 16). When items carry differing country codes, column 16 must read
 * "РАЗНЫЕ". When all items share one code, column 16 must equal the first item's country name. The
 * loop keeps the first item's code and name as a baseline and stops at the first item whose code
 * differs. At most one result is produced per declaration, carrying the Gr34_CountryOriginNotFound
 * box.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    [ELFunctionAttribute]
    /// <summary>
    ///
    /// </summary>
    public static class EDT_034_16_00000
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID => ELFunctionsID.EDT_034_16_00000;

        /// <summary>
        ///
        /// </summary>		
        public static string Code => "EDT.034.16.00000";

        /// <summary>
        ///
        /// </summary>
        public static string Content => "Если гр. 34 по товарам разные, то в гр. 16 должно быть выбрано \"РАЗНЫЕ\". Если гр. 34 одинаковые по товарам, то в гр. 16 должна быть выбрана такая же страна как в гр. 34";

        /// <summary>
        ///
        /// </summary>
        public static string Message => "Код страны (гр. 34) не соответствует названию страны (гр. 16)";

        /// <summary>
        ///
        /// </summary>
        public static ELCriticalLevel CriticalLevel => ELCriticalLevel.Error;

        /// <summary>
        ///
        /// </summary>
        public static string Element => "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/OriginCountryCode";

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Exec returns null when the switch is off. Otherwise it returns a list with zero or
            // one result.
            if (!LocalFLKConfig.DT_16_001_Enabled)
                return null;
            List<ELFunctionResult> retvalue_ = new List<ELFunctionResult>();
            XPathNavigator navDoc = doc.CreateNavigator();

            // A missing column-16 element leaves this name empty, so it then passes only against
            // an empty first-item name.
            string countryName = ""; // Страна происхождения
            XPathNavigator xneCountryName = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='OriginCountryName']");
            if (xneCountryName != null)
            {
                if (xneCountryName.Value != null)
                    countryName = xneCountryName.Value;
            }


            // This is set only when a later item's code differs from the first item's code. It
            // decides which of the two rules applies after the loop.
            bool different = false; // Все заполнившие на разные страны
            XPathNodeIterator itr1 =
                navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (itr1 != null)
            {
                string firstCountryCode = "";
                string firstCountryName = "";
                bool first = true;
                bool redError = false;
                while (itr1.MoveNext())
                {
                    XPathNavigator xnCountryCode = itr1.Current.SelectSingleNode("./*[local-name()='OriginCountryCode']");
                    XPathNavigator xnCountryName = itr1.Current.SelectSingleNode("./*[local-name()='OriginCountryName']");

                    // Missing and empty elements both become "". So an item without a code differs
                    // from a first item that has one, and the reverse also holds.
                    string countryCode = ""; // Код страны в гр.34 для товара
                    string countryName1 = ""; // Название страны в гр.34 для товара
                    if (xnCountryCode != null)
                    {
                        if (!string.IsNullOrEmpty(xnCountryCode.Value))
                        {
                            countryCode = xnCountryCode.Value;
                        }
                    }

                    if (xnCountryName != null)
                    {
                        if (!string.IsNullOrEmpty(xnCountryName.Value))
                        {
                            countryName1 = xnCountryName.Value;
                        }
                    }

                    // The first item, even one with no code, becomes the baseline that every later
                    // item is compared with.
                    if (first)
                    {
                        first = false;
                        firstCountryCode = countryCode;
                        firstCountryName = countryName1;
                    }
                    else
                    {
                        // Опрашиваем для всех товаров, заполнялась ли страна происхождения и отличается ли эта страна от первой страны
                        if (countryCode != firstCountryCode)
                        {
                            different = true;
                            // Была заполнена разные страны (коды)
                            if (countryName != "РАЗНЫЕ")
                            {
                                // В гр. 16 указана не "РАЗНЫЕ", а в поле 34 у товаров получаются разные страны - показываем ошибку
                                redError = true;
                                break;
                            }
                            break;
                        }
                    }
                }

                // Only names are compared on this path: the first item's OriginCountryName against
                // column 16. Example: codes CN, CN with names КИТАЙ, КИТАЙ and column 16 КИТАЙ
                // pass. The same items with column 16 РАЗНЫЕ fail, because different stays false.
                // Codes CN, DE with column 16 РАЗНЫЕ pass, since the mismatch branch set different
                // without setting redError.
                if (!redError)
                {
                    // Если в поле 34 все страны одинаковые, а название страны в гр. 16 отличается от первой - показываем ошибку
                    if (!different && firstCountryName != countryName)
                    {
                        // With no goods items at all, first never clears and firstCountryName
                        // stays "". In that case any non-empty column-16 name reaches this line.
                        redError = true;
                    }
                }

                // A single result covers the whole declaration, however many items disagree, and
                // its list flag is fixed to false.
                if (redError)
                {
                    ELFunctionResult funcResult = new ELFunctionResult();
                    funcResult.SetDataFromFunction(typeof(EDT_034_16_00000));
                    funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                    funcResult.Component = string.Empty;
                    funcResult.IsListGoodys = false;
                    funcResult.Box = Box.Gr34_CountryOriginNotFound;
                    retvalue_.Add(funcResult);
                }
            }

            return retvalue_;
        }
    }
}
