/*
 * Checks a customs value declaration by comparing, for each payment mode code, the accrued payment
 * amounts against the summed amounts of the attached payment documents, and reports every mode
 * where the two differ. Exec walks every payment calculation element of every goods item once.
 * Each element feeds two running totals in a shared list of KeyValue entries keyed by mode code.
 * Accrued amounts count only for payment kinds the payment dictionary marks as payable, while
 * document amounts count for any calculation that has a mode code. After the walk, each
 * mismatching entry becomes an ELFunctionResult whose message is filled from the Message template.
 */
using System.Collections.Generic;
using BrokerDataClasses;
using System.Xml.XPath;
using System.Linq;

namespace ELFunctions.KTS
{
    /// <summary>
    /// Проверяет соответствие суммы платежей
    /// </summary>
    [ELFunction]
    public static class EKTS_G47_Payment
    {
        public static ELFunctionsID ID { get { return ELFunctionsID.EKTS_G47_Payment; } }

        /// <summary>
        /// код проверки
        /// </summary>
        public static string Code { get { return "EKTS_G47_Payment"; } }
        /// <summary>
        /// описание проверки ДТ
        /// </summary>
        public static string Content { get { return "Проверка на соответствие суммы платежных поручений и суммы начисленных платежей в КТС"; } }
        /// <summary>
        /// Сообщение
        /// </summary>
        public static string Message { get { return "Сумма платежных поручений в гр. 47 КТС ({0}) не соответствует сумме начисленных платежей ({1}) по виду платежа {2}"; } }
        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.Debug; } }
        /// <summary>
        /// Путь к элементу
        /// </summary>
        public static string Element { get { return ""; } }
        /// <summary>
        /// тело проверки
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            // Accumulator shared by both passes over each calculation. It holds at most one entry
            // per payment mode code, because every add is preceded by a search on Code.
            List<KeyValue> lstKeyValues = new List<KeyValue>();

            // Payment kind dictionary, used below only to decide whether a PaymentCode counts
            // toward the column 47 totals.
            BrokerDataClasses.Spr.sprPaymentSpecific cls = (BrokerDataClasses.Spr.sprPaymentSpecific)AppData.Dictionarys.GetDictionary((int)DictionaryID.sprPaymentSpecific);
            
            var docNav = doc.CreateNavigator();

            //Цикл по КТС
            var ktsOutGoodsItems = docNav.Select("/*[local-name()='KTSout_CU']/*[local-name()='KTSout_CUGoodsShipment']/*[local-name()='KTSoutGoodsItem']");
            if (ktsOutGoodsItems != null)
            {
                while (ktsOutGoodsItems.MoveNext())
                {
                    // A goods item may carry several calculation elements, and all of them feed
                    // the same per-mode totals. Amounts from different goods items with the same
                    // mode code are therefore summed together.
                    var calculation = ktsOutGoodsItems.Current.Select("./*[local-name()='KTSCustomsPaymentCalculation']");
                    if (calculation != null)
                    {
                        while (calculation.MoveNext())
                        {
                            //Режим платежа
                            var currentPaymentModeCode = calculation.Current.SelectSingleNode("./*[local-name()='PaymentModeCode']");
                            var currentPaymentAmount = calculation.Current.SelectSingleNode("./*[local-name()='PaymentAmount']");
                            var currentSumKode = calculation.Current.SelectSingleNode("./*[local-name()='PaymentCode']");
                            //Сумма уже оплаченного
                            var currentChangeAmount = calculation.Current.SelectSingleNode("./*[local-name()='ChangeAmount']");


                            //Обработка данных графы 47
                            if ((currentSumKode != null) && (currentPaymentAmount != null) && (currentPaymentModeCode!=null))
                            {
                                // Accrued amounts are grouped by the mode code, not by the payment
                                // kind code. svid only decides whether the amount is counted at
                                // all.
                                string svid = currentSumKode.Value;
                                string paymentModeCode = currentPaymentModeCode.Value;

                                //Проверка, что вид платежа должен учитываться в графе 47 
                                var payable = cls.PaymentPayable(svid);
                                
                                if (payable)
                                {
                                    decimal value;
                                    // Parsing uses the application's number format with
                                    // NumberStyles.Any. On failure, continue jumps to the next
                                    // calculation element, so that element's payment documents are
                                    // not summed either.
                                    if (!decimal.TryParse(currentPaymentAmount.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat, out value))
                                    { continue; }

                                    //Перевод
                                    decimal changeValue = 0M;
                                    // A missing ChangeAmount counts as zero. An unparsable one
                                    // skips the whole calculation element, the same way as an
                                    // unparsable amount.
                                    if (currentChangeAmount != null)
                                    {
                                        if(!decimal.TryParse(currentChangeAmount.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat, out changeValue))
                                        { continue; }
                                    }

                                    bool blnFind = false;

                                    //Суммируем с теми кодами, которые уже есть
                                    foreach (var lst in lstKeyValues.Where(t => t.Code == paymentModeCode))
                                    {
                                        // Adds to the single existing entry for this mode and
                                        // stops. For example, two calculations with mode X and
                                        // amounts 100 and 50 give G47Value 150.
                                        lst.G47Value += value;
                                        lst.ChangeAmount += changeValue;

                                        blnFind = true;
                                        break;
                                    }

                                    // No entry exists for this mode yet, so one is started with
                                    // this amount. Its PaymentValue stays 0 until matching
                                    // documents are found.
                                    if (!blnFind)
                                    {
                                        //Если информация не найдена, добавим
                                        KeyValue kh = new KeyValue();
                                        kh.Code = paymentModeCode;
                                        kh.G47Value = value;
                                        kh.ChangeAmount = changeValue;

                                        lstKeyValues.Add(kh);
                                    }
                                }
                            }

                            //Обрабатка платежных документов
                            if (currentPaymentModeCode != null)
                            {
                                // Documents are read whenever a mode code exists, even when the
                                // payment kind is not payable or PaymentCode or PaymentAmount is
                                // missing.
                                var paymentDocuments = calculation.Current.Select("./*[local-name()='PaymentDocument']");
                                if (paymentDocuments != null)
                                {
                                    while (paymentDocuments.MoveNext())
                                    {
                                        var currentDocPaymentAmount = paymentDocuments.Current.SelectSingleNode("./*[local-name()='PaymentAmount']");

                                        decimal value;
                                        // A document without a parsable PaymentAmount is ignored
                                        // and leaves the totals unchanged.
                                        if ((currentDocPaymentAmount != null) &&
                                            (decimal.TryParse(currentDocPaymentAmount.Value, System.Globalization.NumberStyles.Any, Core.FormatInfo.NumberFormat, out value)))
                                        {
                                            bool blnFind = false;
                                            for (int i = 0; i < lstKeyValues.Count; i++)
                                            {
                                                if (lstKeyValues[i].Code == currentPaymentModeCode.Value)
                                                {
                                                    lstKeyValues[i].PaymentValue += value;

                                                    blnFind = true;

                                                    break;
                                                }
                                            }

                                            //Если информация не найдена, добавим
                                            if (!blnFind)
                                            {
                                                // An entry created only from documents keeps
                                                // G47Value and ChangeAmount at 0. Any nonzero
                                                // document sum for that mode is therefore reported
                                                // as a mismatch.
                                                KeyValue kh = new KeyValue();
                                                kh.Code = currentPaymentModeCode.Value;
                                                kh.PaymentValue = value;
                                                lstKeyValues.Add(kh);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            var lstELFunctionResult = new List<ELFunctionResult>();

            foreach (var lst in lstKeyValues)
            {
                // Modes whose summed ChangeAmount is negative are never reported, whatever their
                // totals.
                if (lst.ChangeAmount >= 0)
                {
                    //Если графе 47 не равно сумме платежных доокументов
                    if (lst.G47Value != lst.PaymentValue)
                    {
                        ELFunctionResult r = new ELFunctionResult();
                        r.SetDataFromFunction(typeof(EKTS_G47_Payment));

                        // The template's first placeholder receives the document sum, the second
                        // the accrued sum and the third the mode code. For example, mode X with
                        // accrued 100 and documents of 60 and 30 gives the values 90, 100 and X.
                        r.Message = string.Format(r.Message, lst.PaymentValue, lst.G47Value, lst.Code);

                        r.Component = "";
                        r.IsListGoodys = false;

                        lstELFunctionResult.Add(r);
                    }
                }
            }

            return lstELFunctionResult;
        }

        #region Вспомогательный класс
        /// <summary>
        /// Running totals for one payment mode code. The amounts start at zero so that entries
        /// created in either pass can be added to directly.
        /// </summary>
        private class KeyValue
        {
            public KeyValue()
            {
                G47Value = 0M;
                PaymentValue = 0M;
            }

            /// <summary>
            /// Код
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// Значение в графе 47
            /// </summary>
            public decimal G47Value { get; set; }
            /// <summary>
            /// Суммированное значение всех платежных документов
            /// </summary>
            public decimal PaymentValue { get; set; }
            /// <summary>
            /// Суммированное значение перевода
            /// </summary>
            public decimal ChangeAmount { get; set; }
        }
        #endregion
    }
}
