/*
 * Checks the origin country code (column 34) of every goods item against the country dictionary
 * that applies on the declaration's date. The date comes from the filled-person ExecutionDate,
 * falling back to the root ExecutionDate. The dictionary is fetched once for that date and reused
 * for every item. Items with no OriginCountryCode element, an empty code, "00" or "EU" are not
 * looked up. Every other code that the dictionary cannot resolve produces one result with the
 * Gr34_CountryOriginNotFound box.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace ELFunctions
{
    [ELFunctionAttribute]
    /// <summary>
    ///
    /// </summary>
    public static class EDT_034_003_00_0
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID => ELFunctionsID.EDT_034_003_00_0;

        /// <summary>
        ///
        /// </summary>		
        public static string Code => "EDT.034.003.00.0";

        /// <summary>
        ///
        /// </summary>
        public static string Content => "Если Код страны происхождения (гр.34) заполнено, и отлично от кода неизвестной страны (\"00\") и кода Евросоюза (\"EU\"), то поверяется по справочнику \"Классификатор стран мира\"";

        /// <summary>
        ///
        /// </summary>
        public static string Message => "Код страны происхождения (гр.34) не найден в НСИ";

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
            // Exec returns null when the switch is off. Otherwise it returns a list, which is
            // empty when every code resolves.
            if (!LocalFLKConfig.DT_34_002_Enabled)
                return null;
            List<ELFunctionResult> retvalue_ = new List<ELFunctionResult>();
            XPathNavigator navDoc = doc.CreateNavigator();

            // Получаем дату документа
            XPathNavigator xneExecutionDate = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']") ?? navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
            // This stays DateTime.MinValue when no ExecutionDate exists. A failed TryParse also
            // leaves MinValue, so in both cases the dictionary is requested for that date.
            DateTime docDate = DateTime.MinValue;
            if (xneExecutionDate != null)
            {
                // The return value is ignored. Parsing uses the application's Core.FormatInfo date
                // format, not the current culture.
                DateTime.TryParse(xneExecutionDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out docDate);
            }


            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (itr1 != null)
            {
                // The dictionary is fetched only when the goods selection exists, and before the
                // loop, so one dictionary instance serves all items. The cast assumes the returned
                // object is a sprCountry.
                sprCountry sprCountries = (sprCountry)AppData.Dictionarys.GetDictionary((int)SprCode.sprCountry, docDate);

                while (itr1.MoveNext())
                {
                    var xnCountryCode = itr1.Current.SelectSingleNode("./*[local-name()='OriginCountryCode']");
                    if (xnCountryCode != null)
                    {
                        // Empty codes, the unknown-country code "00" and the EU code "EU" are
                        // skipped here. Any other non-empty code is looked up as a two-letter
                        // Latin code.
                        if (!string.IsNullOrEmpty(xnCountryCode.Value) && xnCountryCode.Value != "00" && xnCountryCode.Value != "EU")
                        {
                            var itemCountry = sprCountries.GetCountryByCodeLat2(xnCountryCode.Value);
                            if (itemCountry == null)
                            {
                                ELFunctionResult funcResult = new ELFunctionResult();
                                funcResult.SetDataFromFunction(typeof(EDT_034_003_00_0));
                                funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                                funcResult.Component = string.Empty;
                                // Unlike the other checks, the list flag is forced to false and no
                                // TNVED is set, so only the goods number identifies the item.
                                funcResult.IsListGoodys = false;
                                funcResult.Box = Box.Gr34_CountryOriginNotFound;
                                retvalue_.Add(funcResult);
                            }
                        }
                    }
                }
            }
            return retvalue_;
	    }
	}
}
