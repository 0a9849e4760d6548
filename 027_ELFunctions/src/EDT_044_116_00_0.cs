/*
 * Reports column-44 documents dated after the declaration's filing date. The filing date is read
 * from the filled-person ExecutionDate, falling back to the root ExecutionDate, and parsed with
 * the application's Core.FormatInfo date format. When it is missing, empty or unparseable, the
 * check ends with an empty list. Each presented document of each goods item is skipped unless it
 * has a parsable PrDocumentDate and a PresentedDocumentModeCode other than "10011". Documents
 * dated later than the filing day produce one result each, named in the message by their mode
 * code.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using BrokerDataClasses;

namespace ELFunctions
{
    /// <summary>
    ///
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_044_116_00_0
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_044_116_00_0;
            }
        }

        /// <summary>
        ///
        /// </summary>
		public static string Code
        {
            get
            {
                return "EDT.044.116.00.0";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Content
        {
            get
            {
                return "Проверка даты документа на превышение даты подачи декларации (графа 44)";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Message
        {
            get
            {
                return "Дата документа превышает дату подачи декларации. Документ \"{0}\".";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Error;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Element
        {
            get
            {
                return "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods\u200B/ESADout_CUPresentedDocument/PrDocumentDate";
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Null is returned only when the switch is off. The other early exits below return the
            // empty list.
            if (!LocalFLKConfig.DT_44_012_Enabled)
                return null;
            List<ELFunctionResult> retValue = new List<ELFunctionResult>();
            XPathNavigator navDoc = doc.CreateNavigator();

            // Определяем дату подачи декларации
            XPathNavigator xneExecutionDate = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']") ?? navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
            // Only a successfully parsed value is used past this block, because every other path
            // returns before the goods loop.
            DateTime declDate = DateTime.MinValue;
            if (xneExecutionDate != null && !string.IsNullOrEmpty(xneExecutionDate.Value))
            {
                // Parsing uses Core.FormatInfo rather than the current culture. A filing date
                // written in another format therefore makes the whole check return no results.
                if (!DateTime.TryParse(xneExecutionDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out declDate))
                    return retValue;
            }
            else return retValue;

            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (itr1 != null)
            {
                while (itr1.MoveNext())
                {
                    XPathNodeIterator itrPresentedDocument = itr1.Current.Select("./*[local-name()='ESADout_CUPresentedDocument']");
                    if (itrPresentedDocument != null)
                    {
                        // This holds the last parsed document date. Each TryParse overwrites it
                        // before use, so its starting value never reaches the comparison.
                        DateTime prDocDate = DateTime.MinValue;
                        while (itrPresentedDocument.MoveNext())
                        {
                            XPathNavigator xnPrDocumentDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PrDocumentDate']");
                            // A document without a PrDocumentDate child is skipped without a
                            // report.
                            if (xnPrDocumentDate != null)
                            {
                                XPathNavigator xnPresentedDocumentModeCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PresentedDocumentModeCode']");
                                // The conditions short-circuit from left to right: the date must
                                // be non-empty and must parse before the mode code is tested. A
                                // document with no PresentedDocumentModeCode element is skipped.
                                // Mode code "10011" is exempt from the date comparison.
                                if (xnPrDocumentDate != null && !string.IsNullOrEmpty(xnPrDocumentDate.Value) && DateTime.TryParse(xnPrDocumentDate.Value, Core.FormatInfo.DateTimeFormat, System.Globalization.DateTimeStyles.None, out prDocDate) && xnPresentedDocumentModeCode != null && xnPresentedDocumentModeCode.Value != "10011")
                                {
                                    // The document date is compared with the declaration filing
                                    // date (declDate). Example: with declDate as the 10th, a
                                    // document dated the 11th is reported and one dated the 10th
                                    // is not.
                                    if (prDocDate > declDate.Date)
                                    {
                                        ELFunctionResult funcResult = new ELFunctionResult();
                                        funcResult.SetDataFromFunction(typeof(EDT_044_116_00_0));
                                        funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
                                        funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                                        funcResult.TNVED = ElUtils.GetTNVED(itr1);
                                        funcResult.Component = string.Empty;
                                        // A result is added for each document dated after declDate, so one
                                        // goods item can produce several results. Each is named by
                                        // its mode code.
                                        funcResult.Message = string.Format(EDT_044_116_00_0.Message, xnPresentedDocumentModeCode.Value);
                                        funcResult.Box = BrokerDataClasses.Box.Gr44_DuplicateDocuments;
                                        retValue.Add(funcResult);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The list is empty when the filing date is unusable or no document postdates it.
            return retValue;
        }
    }
}
