/*
 * Static helpers that read values from the declaration XML for the checks. The three
 * iterator-based helpers always read children of goodyIterator.Current. They must therefore be
 * called while the iterator is positioned on a goods element, after MoveNext has returned true.
 * Every helper falls back to a default (false, 0 or "") instead of throwing when a node is absent.
 */
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Вспомогательные методы для проверок
    /// </summary>
    public static class ElUtils
    {
        /// <summary>
        /// Признак безвозмездной сделки (код характера сделки 082)
        /// </summary>
        public static bool IsGratisDeal(XPathNavigator nav)
        {
            // The path is absolute, so the result is the same whichever node of the document nav
            // is positioned on.
            XPathNavigator dealNature = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealNatureCode']");
            return dealNature != null && dealNature.Value == "082";
        }

        /// <summary>
        /// Номер текущего товара
        /// </summary>
        public static int GoodyNum(XPathNodeIterator goodyIterator, string NodeName = "GoodsNumeric")
        {
            int goodyNum = 0;
            XPathNavigator numNode = goodyIterator.Current.SelectSingleNode("./*[local-name()='" + NodeName + "']");
            // Missing, empty or whitespace-only text, and text that is not an integer, leave the
            // result at 0. int.TryParse with its default style accepts surrounding spaces, so " 5
            // " gives 5. NodeName is inserted into the XPath as-is.
            if (numNode != null && !string.IsNullOrEmpty(numNode.Value) && !string.IsNullOrEmpty(numNode.Value.Trim()))
                int.TryParse(numNode.Value, out goodyNum);
            return goodyNum;
        }

        /// <summary>
        /// Признак списочного товара
        /// </summary>
        public static bool IsListGoodys(XPathNodeIterator goodyIterator)
        {
            // The match is exact. A missing node or any value other than "2" returns false.
            XPathNavigator classification = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsClassificationCode']");
            if (classification != null && classification.Value == "2")
                return true;
            return false;
        }

        /// <summary>
        /// Код ТН ВЭД текущего товара
        /// </summary>
        public static string GetTNVED(XPathNodeIterator goodyIterator)
        {
            XPathNavigator tnved = goodyIterator.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");
            if (tnved != null)
                return tnved.Value;
            // The empty string lets callers assign the code to a result without a null check.
            return "";
        }
    }
}
