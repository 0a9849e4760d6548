/*
 * Compares box B payment totals with box 47 payment calculations, grouped by payment mode code.
 * Exec first sums the document-level ESADout_CUCustomsPayment rows into list1. It then sums the
 * per-goods ESADout_CUCustomsPaymentCalculation rows into list2, keeping only rows whose
 * PaymentCode the payment dictionary marks as payable. Finally each box B code is looked up in
 * list2. A missing code, or a box B sum below the rounded box 47 sum, produces one Box B error
 * formatted from Message. Codes that appear only in box 47 are not reported.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Core;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G47GB
    {
        /// <summary>
        /// Accumulator for one payment mode code. Value holds the summed PaymentAmount of all rows
        /// with that code, and ChangeAmount holds their summed ChangeAmount.
        /// </summary>
        private class KeyValue
        {            
            public string Code { get; set; }
            public decimal Value { get; set; }
            public decimal ChangeAmount { get; set; } 
        }

        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G47GB;
            }
        }

        public static string Code
        {
            get
            {                
                return "G47GB";
            }
        }        

        public static string Content
        {
            get
            {                
                return @"Графа B. Не правильный расчет";
            }
        }

        public static string Message
        {
            get
            {                
                // The placeholders are filled with the mode code, the box B sum and the box 47
                // sum, in that order.
                return "Не правильно расчитана графа B, код платежа: {0} (Сумма в гр. В = {1}, Сумма по гр. 47 = {2})";
            }
        }
        
        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Error;
            }
        }

        public static string Element
        {
            get { return ""; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            if (!LocalFLKConfig.DT_B_002_Enabled) return null;

            XPathNavigator nav = doc.CreateNavigator();
            List<KeyValue> list1 = new List<KeyValue>();
            List<KeyValue> list2 = new List<KeyValue>();

            // Payment dictionary used in the second pass. It decides, by PaymentCode, which box 47
            // rows count toward the total.
            var pp = (sprPaymentSpecific)AppData.Dictionarys.GetDictionary((int)DictID.PaymentSpecific);

            XPathNodeIterator g2 = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUPayments']/*[local-name()='ESADout_CUCustomsPayment']");
            if (g2 != null)
            {
                while (g2.MoveNext())
                {
                    var navCode = g2.Current.SelectSingleNode("./*[local-name()='PaymentModeCode']");
                    var navSum = g2.Current.SelectSingleNode("./*[local-name()='PaymentAmount']");
                    var navChange = g2.Current.SelectSingleNode("./*[local-name()='ChangeAmount']");

                    // A row is left out of the total if it lacks a mode code or an amount. It is
                    // also left out if its amount does not parse with FormatInfo.NumberFormat
                    // under NumberStyles.Any.
                    if (navCode != null && navSum != null)
                    {                        
                        string code = navCode.Value;
                        decimal pay;
                        if (Decimal.TryParse(navSum.Value, NumberStyles.Any, FormatInfo.NumberFormat, out pay))
                        {
                            decimal change = 0;

                            // ChangeAmount is optional and counts as 0 when absent. If it is
                            // present but cannot be parsed, the whole row is skipped, amount
                            // included.
                            if (navChange == null || Decimal.TryParse(navChange.Value, NumberStyles.Any, FormatInfo.NumberFormat, out change))
                            {
                                bool isExist = false;
                                // The linear search keeps one entry per code, and a repeated code
                                // adds to the existing entry. Example: two box B rows with code
                                // 1010, for 100 and 50, give one entry 1010 = 150.
                                for (int i = 0; i < list1.Count; i++)
                                {
                                    if (list1[i].Code == code)
                                    {
                                        list1[i].Value += pay;
                                        list1[i].ChangeAmount += change;
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    list1.Add(new KeyValue() { Code = code, Value = pay, ChangeAmount = change });
                                }
                            }
                        }
                    }
                }
            }
            else
                return null;


            XPathNodeIterator g33 = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
            var gsCount = g33.Count;
            if (g33 != null)
            {
                List<ELFunctionResult> res = new List<ELFunctionResult>();
                while (g33.MoveNext())
                {
                    XPathNodeIterator payments = g33.Current.Select("./*[local-name()='ESADout_CUCustomsPaymentCalculation']");
                    if (payments != null)
                    {
                        while (payments.MoveNext())
                        {
                            var navUdCode = payments.Current.SelectSingleNode("./*[local-name()='PaymentCode']");
                            var navCode = payments.Current.SelectSingleNode("./*[local-name()='PaymentModeCode']");
                            var navSum = payments.Current.SelectSingleNode("./*[local-name()='PaymentAmount']");
                            var navChange = payments.Current.SelectSingleNode("./*[local-name()='ChangeAmount']");
                                                        
                            // A box 47 row needs PaymentCode, a mode code and an amount. Grouping
                            // is by PaymentModeCode, while PaymentCode only decides whether the
                            // row is payable.
                            if (navUdCode != null && navSum != null && navCode != null)
                            {
                                string udcode = navUdCode.Value;
                                string code = navCode.Value;
                                decimal pay;
                                // Rows that pp.PaymentPayable rejects never reach list2, so they
                                // cannot raise the box 47 total.
                                if (pp.PaymentPayable(udcode) && Decimal.TryParse(navSum.Value, NumberStyles.Any, FormatInfo.NumberFormat, out pay))
                                {
                                    decimal change = 0;

                                    if (navChange == null || Decimal.TryParse(navChange.Value, NumberStyles.Any, FormatInfo.NumberFormat, out change))
                                    {
                                        bool isExist = false;
                                        // Same merge-by-code rule as for box B. The same mode code
                                        // across different goods items accumulates into one entry.
                                        for (int i = 0; i < list2.Count; i++)
                                        {
                                            if (list2[i].Code == code)
                                            {
                                                list2[i].Value += pay;
                                                list2[i].ChangeAmount += change;
                                                isExist = true;
                                                break;
                                            }
                                        }
                                        if (!isExist)
                                        {
                                            list2.Add(new KeyValue() { Code = code, Value = pay, ChangeAmount = change });
                                        }
                                    }
                                }
                            }
                        }
                    }                    
                }

                for (int i = 0; i < list1.Count; i++)
                {
                    decimal summ47 = 0;
                    decimal summ = list1[i].Value; 
                    bool isExist = false;
                    bool isNotError = true;
                    for (int j = 0; j < list2.Count; j++)
                    {
                        // Each list2 value is rounded in place with Utils.Round to 0 digits before
                        // the comparison. It stays rounded for the later box B codes that revisit
                        // it.
                        list2[j].Value = Utils.Round(list2[j].Value, 0, true);
                        if (list1[i].Code == list2[j].Code)
                        {
                            isExist = true;
                            // A box B sum equal to or larger than the box 47 sum passes. Example:
                            // box B 1010 = 150 against box 47 rows of 80 and 70 passes, while box
                            // B 140 against the same rows is reported as 140 and 150.
                            if (list1[i].Value == list2[j].Value || list1[i].Value > list2[j].Value)
                                break;
  
                            summ47 = list2[j].Value;
                            isNotError = false;
                            break;
                        }
                    }
                    // A code missing from list2 is reported with a box 47 sum of 0, because summ47
                    // keeps its initial value in that case.
                    if (!isExist || !isNotError)
                    {
                        ELFunctionResult funcRes = new ELFunctionResult();
                        // The comparison concerns document-level totals, so no goods number is
                        // attached.
                        funcRes.GoodyNum = 0;
                        funcRes.SetDataFromFunction(typeof(G47GB));
                        funcRes.Component = "";
                        funcRes.Message = String.Format(Message, list1[i].Code, list1[i].Value, summ47);
                        funcRes.Box = Box.BoxB;
                        res.Add(funcRes);
                    }
                }
                if (res.Count > 0)
                    return res;
            }            
            return null;
        }
    }
}
