/*
 * Compares the invoice total in box 22 (TotalInvoiceAmount) with the sum of all goods items'
 * InvoicedCost values from box 42. It returns a single critical box 22 result when the two
 * decimals differ at all. Items with classification code 2, and items whose InvoicedCost is
 * missing, empty or unparsable, contribute nothing to the sum. Exec runs under
 * DT_ExpenseTable_001_Enabled and returns null when that setting is off or the totals match.
 */
using BrokerDataClasses;
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G42G22
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G42G22;
            }
        }
        public static string Code
        {
            get
            {
                return "G42G22";
                 

            }
        }

        public static string Content
        {
            get
            {
                //Обязательно

                return "Проверка на равенство графы 22 и суммы 42 граф (возможно погрешность возникла из-за округления)";
            }

        }

        public static string Message
        {
            get
            {
                return "Сумма 42 граф не равна графе 22";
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
                return "/ESADout_CU/ESADout_CUGoodsShipment/TotalCustCost";
            }
        }



        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // 001.023 – Неверно вычислена сумма граф 42
            if (!LocalFLKConfig.DT_ExpenseTable_001_Enabled)
                return null;

            
            // Stays 0 when box 22 is absent, blank or unparsable. In that case the check fails
            // whenever the items add up to a non-zero amount.
            decimal TotalInvoiceAmount = (decimal)0;
            var nDoc = doc.CreateNavigator();
            // 22
            var n_TotalInvoiceAmount = nDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='TotalInvoiceAmount']");
            // The Trim test also treats a total made only of whitespace as absent.
            if ((n_TotalInvoiceAmount != null) && (!string.IsNullOrEmpty(n_TotalInvoiceAmount.Value)) && n_TotalInvoiceAmount.Value.Trim() != "")
            {
                // The total is parsed with NumberStyles.Any and the shared
                // FormatInfo.NumberFormat, the same as the item costs below, so both sides
                // interpret separators the same way.
                decimal.TryParse(n_TotalInvoiceAmount.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out TotalInvoiceAmount);
            }
            // 42
            var n_InvoicedCost = nDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            if (n_InvoicedCost != null )
            {
                // This is the running box 42 total. Decimal addition keeps the sum exact, so no
                // rounding is introduced while adding.
                decimal InvoicedCostSum = 0;
                while (n_InvoicedCost.MoveNext())
                {


                    var n_GoodsClassificationCode = n_InvoicedCost.Current.SelectSingleNode("./*[local-name()='GoodsClassificationCode']");
                    // пропускаем товары без стоимости (самолёты)
                    if (n_GoodsClassificationCode != null && n_GoodsClassificationCode.Value == "2")
                    {
                        continue;
                    }

                    var n_ = n_InvoicedCost.Current.SelectSingleNode("./*[local-name()='InvoicedCost']");
                   // для отдельных товаров (свойства ограничения по пункту 2 статьи 181 Закона N 311-ФЗ) в графе 42 значения не указываются - пропускаем
                    if ((n_ != null) && (!string.IsNullOrEmpty(n_.Value)))
                    {

                        decimal InvoicedCost = (decimal)0;
                        // A cost that fails to parse is dropped without a report.
                        if (decimal.TryParse(n_.Value, System.Globalization.NumberStyles.Any, FormatInfo.NumberFormat, out InvoicedCost))
                        {
                            InvoicedCostSum = InvoicedCostSum + InvoicedCost;
                        }
                    }
                    
                }
                // сравнение данных 22 и сумм 42
                if (TotalInvoiceAmount != InvoicedCostSum)
                {
                    // One result covers the whole declaration. Its goods number is not set here,
                    // and its texts come from this class's properties through SetDataFromFunction.
                    List<ELFunctionResult> result = new List<ELFunctionResult>();
                    ELFunctionResult r = new ELFunctionResult();
                    r.SetDataFromFunction(typeof(G42G22));
                    r.Component = "";
                    r.Box = Box._22;
                    result.Add(r);
                    return result;
                    
                }
               
            }
            return null;
        }

     

    }
}
