/*
 * Holds one document record as settable properties that callers fill in, and derives two read-only
 * values from them. Name builds a one-line caption whose layout depends on DocType. IsOwner
 * compares the record's UserID with the application's current user. Neither value is cached, so
 * each read reflects the current property values.
 */
using System;

namespace Broker
{
    public class TrashDocument
    {
        public BrokerDataClasses.DocumentType DocType { get; set; }
        public string DocTypeName { get; set; }
        public string Name
        {
            get
            {
                // The layout is chosen from DocType on every read. DT and DT1 share one layout.
                // DTS, DTSC and DTSD reuse that layout with a different leading label, and all
                // five take their date from GTDDate. MDP, GSI, GSIS, PSI and PSI50 take their date
                // from CreateDate instead.
                switch (DocType)
                {
                    case BrokerDataClasses.DocumentType.DT:
                        // Dates are written in dd.MM.yyyy form. string.Format writes a null
                        // argument as an empty string, so unset text fields leave blank gaps
                        // rather than throwing. An unset GTDDate prints default(DateTime).
                        return string.Format("Номер: {0} Дата (гр. 54): {1} Режим: {2} {3} №(гр. А): {4}", NumID, GTDDate.ToString("dd.MM.yyyy"), Direction, Proc, Num);
                    case BrokerDataClasses.DocumentType.DT1:
                        return string.Format("Номер: {0} Дата (гр. 54): {1} Режим: {2} {3} №(гр. А): {4}", NumID, GTDDate.ToString("dd.MM.yyyy"), Direction, Proc, Num);
                    case BrokerDataClasses.DocumentType.DTS:
                        return string.Format("ДТС к ДТ Номер: {0} Дата (гр. 54): {1} Режим: {2} {3} №(гр. А): {4}", NumID, GTDDate.ToString("dd.MM.yyyy"), Direction, Proc, Num);
                    case BrokerDataClasses.DocumentType.DTSC:
                        return string.Format("КТС к ДТ Номер: {0} Дата (гр. 54): {1} Режим: {2} {3} №(гр. А): {4}", NumID, GTDDate.ToString("dd.MM.yyyy"), Direction, Proc, Num);
                    case BrokerDataClasses.DocumentType.DTSD:
                        return string.Format("КДТ к ДТ Номер: {0} Дата (гр. 54): {1} Режим: {2} {3} №(гр. А): {4}", NumID, GTDDate.ToString("dd.MM.yyyy"), Direction, Proc, Num);
                    case BrokerDataClasses.DocumentType.MDP:
                        // This case shows TIRID and TIRSeries and omits Direction and Proc.
                        return string.Format("МДП Номер: {0} Дата: {1} № книжки МДП: {2} Серия МДП: {3}", NumID, CreateDate.ToString("dd.MM.yyyy"), TIRID, TIRSeries);
                    case BrokerDataClasses.DocumentType.GSI:
                        // GSI and GSIS show Num where the other cases show NumID.
                        return string.Format("Номер: {0} Дата: {1} Процедура: {2}", Num, CreateDate.ToString("dd.MM.yyyy"), Proc);
                    case BrokerDataClasses.DocumentType.GSIS:
                        return string.Format("Номер: {0} Дата: {1} Процедура: {2}", Num, CreateDate.ToString("dd.MM.yyyy"), Proc);
                    case BrokerDataClasses.DocumentType.PSI:
                        // The format string embeds a tab character, so column alignment depends on
                        // how the caption is displayed.
                        return string.Format("Номер: {0}\t   Дата: {1} Получатель: {2}", NumID, CreateDate.ToString("dd.MM.yyyy"), Poluchatel);
                    case BrokerDataClasses.DocumentType.PSI50:
                        return string.Format("Номер: {0}\t   Дата: {1} Режим: {2}", NumID, CreateDate.ToString("dd.MM.yyyy"), Direction);
                    // Any DocType not listed above yields an empty string, never null, so callers
                    // can display the caption without a null check.
                    default:
                        return "";
                }
            }
        }
        public DateTime CreateDate { get; set; }
        public DateTime DeleteDate { get; set; }
        public Guid ID { get; set; }
        public string NumID { get; set; }
        public string Direction { get; set; }
        public string Proc { get; set; }
        public string forwarder { get; set; }
        public string consignee { get; set; }
        public int CountGoody { get; set; }
        
        public DateTime GTDDate { get; set; }
        public string KeyNum { get; set; }
        public string Num { get; set; }
        public string Comment { get; set; }
        public string User { get; set; }
        public string DopInfo { get; set; }
        public Guid UserID { get; set; }

        public int Status { get; set; }

        public bool IsOwner
        {
            // The comparison runs against BrokerDataClasses.AppData.UserID at read time, so
            // changing the current user changes the result without touching this object.
            get { return UserID.Equals(BrokerDataClasses.AppData.UserID); }
        }

        public string Reserve1 { get; set; }
        public string Reserve2 { get; set; }
        public string Reserve3 { get; set; }
        public string Reserve4 { get; set; }
        public string Reserve5 { get; set; }

        // Добавление для отображения информации
        public string GoodDescription { get; set; } // Описание товара
        public decimal TotalCustomsCost { get; set; } // Таможенная стоимость
        public decimal TotalWeightNetto { get; set; } // Вес нетто
        /// <summary>
        /// IsOwner compares UserID, not OwnerID, so setting OwnerID has no effect on it.
        /// </summary>
        public Guid OwnerID { get; set; } // ID владельца (Guid)
        public string DispatchCountryName { get; set; } // Название страны отправки
        public string DestinationCountryName { get; set; } // Название страны назначения
        public int TotalPackages { get; set; } // Количество мест (TotalPackages)
        public string TIRID { get; set; }  // ID книжки - TIRID
        public string TIRSeries { get; set; } // Серия книжки - TIRSeries
        
        public string CarrierName { get; set; }

        public string Poluchatel { get; set; }
        #region Document50
        /// <summary>
        /// Name does not read any of the properties in this region. The PSI50 caption, for example,
        /// shows Direction rather than RegTransportModeCode, and shows NumID rather than GTDNumber.
        /// </summary>
        public int GoodsQuantity { get; set; } // Количество товара
        public string SenderName { get; set; } // Имя отправителя
        public string RegTransportModeCode { get; set; } // Код транспортного режима
        public string GTDNumber { get; set; } // Номер ДТ по графе 2 (GTDNumber)
        #endregion
    }
}
