/*
 * Finds presented documents (column 44) that are listed more than once within the same goods item.
 * PresentedDocumentInfo holds the eighteen text fields of one ESADout_CUPresentedDocument and
 * treats two documents as equal when all eighteen match. Exec walks each goods item, builds one
 * PresentedDocumentInfo per presented document, and keeps the distinct ones seen so far for that
 * item. A document equal to one already kept marks the item as repeated and records its mode code.
 * Each item with at least one repeat yields one result whose message lists the distinct repeated
 * mode codes.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Собственные данные и сравнения для заготовки PresentedDocument. Используется в EDT_044_000000
    /// </summary>
    class PresentedDocumentInfo
    {
        /// <summary>
        ///
        /// </summary>
        public string PrDocumentName { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string PrDocumentNumber { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string PrDocumentDate { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string CustomsCode { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string PresentedDocumentModeCode { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string DocumentBeginActionsDate { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string DocumentEndActionsDate { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string PresentingLackingDate { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string TemporaryImportCode { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string TemporaryImportDate { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string CustomsPaymentModeCodeType { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string SupplyStatus { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string SpecialSimplifiedCode { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string TotalDocuments { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string TIRPageNumber { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string TIRHolderID { get; set; }
        /// <summary>
        ///
        /// </summary>
        public string RegNumberDocument { get; set; }

        /// <summary>
        ///
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two instances are equal only when all eighteen string properties match under ==.
            // That operator compares ordinally and case-sensitively, and null on both sides counts
            // as equal. Exec fills absent elements with "", so a missing element and an empty one
            // compare as equal.
            if (obj is PresentedDocumentInfo)
            {
                var pdi = (PresentedDocumentInfo)obj;
                // Example: two documents that differ only by a trailing space in PrDocumentNumber
                // are not equal. Values, dates included, are compared as raw text without trimming
                // or parsing.
                return this.PrDocumentName == pdi.PrDocumentName && this.PrDocumentNumber == pdi.PrDocumentNumber &&
                    this.PrDocumentDate == pdi.PrDocumentDate && this.CustomsCode == pdi.CustomsCode &&
                    this.PresentedDocumentModeCode == pdi.PresentedDocumentModeCode &&
                    this.DocumentBeginActionsDate == pdi.DocumentBeginActionsDate && this.DocumentEndActionsDate == pdi.DocumentEndActionsDate
                    && this.PresentingLackingDate == pdi.PresentingLackingDate
                    && this.TemporaryImportCode == pdi.TemporaryImportCode &&
                    this.TemporaryImportDate == pdi.TemporaryImportDate
                    && this.CustomsPaymentModeCodeType == pdi.CustomsPaymentModeCodeType &&
                    this.SupplyStatus == pdi.SupplyStatus
                    && this.CountryCode == pdi.CountryCode && this.SpecialSimplifiedCode == pdi.SpecialSimplifiedCode
                    && this.TotalDocuments == pdi.TotalDocuments && this.TIRPageNumber == pdi.TIRPageNumber &&
                    this.TIRHolderID == pdi.TIRHolderID
                    && this.RegNumberDocument == pdi.RegNumberDocument;
            }
            else
            {
                // Any other type, and null, gives false.
                return false;
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    [ELFunctionAttribute]
    public static class EDT_044_000000
    {
        /// <summary>
        ///
        /// </summary>
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.EDT_044_000000;
            }
        }

        /// <summary>
        ///
        /// </summary>
		public static string Code
        {
            get
            {
                return "EDT.044.000000";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Content
        {
            get
            {
                return @"Проверяется графа 44 на то, чтобы не было провторяющихся документов";
            }
        }

        /// <summary>
        ///
        /// </summary>
        public static string Message
        {
            get
            {
                return @"Графа 44 содержит повторяющиеся документы. Коды: {0}";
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
                return "ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/ESADout_CUPresentedDocument";
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Exec returns null when the switch is off. Otherwise it returns a list with at most
            // one result per goods item.
            if (!LocalFLKConfig.DT_44_011_Enabled)
                return null;
            List<ELFunctionResult> retValue = new List<ELFunctionResult>();

            XPathNavigator navDoc = doc.CreateNavigator();
            XPathNodeIterator itr1 = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

            if (itr1 != null)
            {
                // One list is reused for every goods item, and it holds the distinct documents of
                // the current item only.
                List<PresentedDocumentInfo> lstPDI = new List<PresentedDocumentInfo>();

                while (itr1.MoveNext())
                {
                    // The list is cleared at the start of each item, so duplicates are sought only
                    // inside one goods item. Moving this out of the loop would compare documents
                    // across items.
                    lstPDI.Clear();

                    XPathNodeIterator itrPresentedDocument = itr1.Current.Select("./*[local-name()='ESADout_CUPresentedDocument']");
                    if (itrPresentedDocument != null)
                    {
                        // These two are declared per item, so one item's repeats never flag the
                        // next item.
                        bool repeated = false; // Обнаружен ошибка
                        List<string> repList = new List<string>(); // Коды документов, которые повторяются

                        while (itrPresentedDocument.MoveNext())
                        {
                            // Each field is looked up as a direct child by local name, so
                            // namespace prefixes do not matter. Only the first matching child is
                            // read.
                            XPathNavigator xnPrDocumentName = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PrDocumentName']");
                            XPathNavigator xnPrDocumentNumber = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PrDocumentNumber']");
                            XPathNavigator xnPrDocumentDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PrDocumentDate']");
                            XPathNavigator xnCustomsCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='CustomsCode']");
                            XPathNavigator xnPresentedDocumentModeCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PresentedDocumentModeCode']");
                            XPathNavigator xnDocumentBeginActionsDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='DocumentBeginActionsDate']");
                            XPathNavigator xnDocumentEndActionsDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='DocumentEndActionsDate']");
                            XPathNavigator xnPresentingLackingDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='PresentingLackingDate']");
                            XPathNavigator xnTemporaryImportCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='TemporaryImportCode']");
                            XPathNavigator xnTemporaryImportDate = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='TemporaryImportDate']");
                            XPathNavigator xnCustomsPaymentModeCodeType = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='CustomsPaymentModeCodeType']");
                            XPathNavigator xnSupplyStatus = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='SupplyStatus']");
                            XPathNavigator xnCountryCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='CountryCode']");
                            XPathNavigator xnSpecialSimplifiedCode = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='SpecialSimplifiedCode']");
                            XPathNavigator xnTotalDocuments = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='TotalDocuments']");
                            XPathNavigator xnTIRPageNumber = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='TIRPageNumber']");
                            XPathNavigator xnTIRHolderID = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='TIRHolderID']");
                            XPathNavigator xnRegNumberDocument = itrPresentedDocument.Current.SelectSingleNode("./*[local-name()='RegNumberDocument']");

                            PresentedDocumentInfo pdi = new PresentedDocumentInfo();
                            // An absent element becomes "", so equality cannot tell a missing
                            // element from an empty one.
                            pdi.PrDocumentName = xnPrDocumentName == null ? "" : xnPrDocumentName.Value;
                            pdi.PrDocumentNumber = xnPrDocumentNumber == null ? "" : xnPrDocumentNumber.Value;
                            pdi.PrDocumentDate = xnPrDocumentDate == null ? "" : xnPrDocumentDate.Value;
                            pdi.CustomsCode = xnCustomsCode == null ? "" : xnCustomsCode.Value;
                            pdi.PresentedDocumentModeCode = xnPresentedDocumentModeCode == null ? "" : xnPresentedDocumentModeCode.Value;
                            pdi.DocumentBeginActionsDate = xnDocumentBeginActionsDate == null ? "" : xnDocumentBeginActionsDate.Value;
                            pdi.DocumentEndActionsDate = xnDocumentEndActionsDate == null ? "" : xnDocumentEndActionsDate.Value;
                            pdi.PresentingLackingDate = xnPresentingLackingDate == null ? "" : xnPresentingLackingDate.Value;
                            pdi.TemporaryImportCode = xnTemporaryImportCode == null ? "" : xnTemporaryImportCode.Value;
                            pdi.TemporaryImportDate = xnTemporaryImportDate == null ? "" : xnTemporaryImportDate.Value;
                            pdi.CustomsPaymentModeCodeType = xnCustomsPaymentModeCodeType == null ? "" : xnCustomsPaymentModeCodeType.Value;
                            pdi.SupplyStatus = xnSupplyStatus == null ? "" : xnSupplyStatus.Value;
                            pdi.CountryCode = xnCountryCode == null ? "" : xnCountryCode.Value;
                            pdi.SpecialSimplifiedCode = xnSpecialSimplifiedCode == null ? "" : xnSpecialSimplifiedCode.Value;
                            pdi.TotalDocuments = xnTotalDocuments == null ? "" : xnTotalDocuments.Value;
                            pdi.TIRPageNumber = xnTIRPageNumber == null ? "" : xnTIRPageNumber.Value;
                            pdi.TIRHolderID = xnTIRHolderID == null ? "" : xnTIRHolderID.Value;
                            pdi.RegNumberDocument = xnRegNumberDocument == null ? "" : xnRegNumberDocument.Value;

                            // This is set when the document matched an earlier one, which keeps it
                            // out of lstPDI. As a result, lstPDI never holds two equal entries.
                            bool added = false;

                            // This is a linear scan, so an item with n documents takes up to about
                            // n²/2 comparisons. The scan stops at the first match.
                            for (int i = 0; i < lstPDI.Count; i++)
                            {
                                if (lstPDI[i].Equals(pdi))
                                {
                                    repeated = true;
                                    added = true;
                                    // The mode code is recorded once per extra copy, so three
                                    // identical documents add it twice.
                                    repList.Add(pdi.PresentedDocumentModeCode);
                                    break;
                                }
                            }

                            // Only first occurrences are stored, so each later copy is compared
                            // against one stored instance.
                            if (!added)
                                lstPDI.Add(pdi);
                        }

                        // repeated becomes true only in the same step that adds to repList. So
                        // repList is non-empty here, and Aggregate, which needs at least one
                        // element, has one.
                        if (repeated)
                        {
                            ELFunctionResult funcResult = new ELFunctionResult();
                            funcResult.SetDataFromFunction(typeof(EDT_044_000000));
                            funcResult.IsListGoodys = ElUtils.IsListGoodys(itr1);
                            // These calls happen before the next itr1.MoveNext, so they describe
                            // the goods item whose documents were just scanned.
                            funcResult.GoodyNum = ElUtils.GoodyNum(itr1, "GoodsNumeric");
                            funcResult.TNVED = ElUtils.GetTNVED(itr1);
                            funcResult.Component = string.Empty;
                            // Distinct removes codes recorded more than once, and Aggregate joins
                            // the rest with ", ". Example: repeats recorded as A, A, B fill the
                            // {0} slot with the two codes A and B separated by a comma and space.
                            funcResult.Message = string.Format(EDT_044_000000.Message, repList.Distinct().Aggregate((string agreg, string next) => { return agreg + ", " + next; }));
                            funcResult.Box = BrokerDataClasses.Box.Gr44_DuplicateDocuments;
                            retValue.Add(funcResult);
                        }
                    }
                }
            }

            return retValue;
        }
    }
}
