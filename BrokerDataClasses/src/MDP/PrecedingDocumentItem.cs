/*
 * One row of preceding-document data. IsEmpty lets PrecedingDocuments.RemoveBlankRows drop blank
 * rows. Assign copies every field of another item, or passes any other source to the base Assign.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Предшествующий документ книжки МДП (или товара): вид, наименование, таможня, номер ДТ, дата,
    /// номер, номер товара, вес нетто, страна и единица измерения.
    /// </summary>
    public class PrecedingDocumentItem : SaveObject
    {
        public PrecedingDocumentItem()
        {
        }

        public PrecedingDocumentItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PrecedingDocumentModeCode { get; set; }

        public string PrecedingDocumentName { get; set; }

        public string PrecedingDocumentCustomsCode { get; set; }

        public string PrecedingDocumentID { get; set; }

        public DateTime? PrecedingDocumentDate { get; set; }

        public string PrecedingDocumentNumber { get; set; }

        public string PrecedingDocumentGoodsNumeric { get; set; }

        public decimal NetWeightQuantity { get; set; }

        public string CustomsContryCode { get; set; }

        /// <summary>
        /// Starts as a new CodeInfo, so a freshly built row never has a null unit. IsEmpty does not
        /// look at it, so a row that has only a unit set still counts as empty and is removed.
        /// </summary>
        public CodeInfo MeasureUnitQualifier { get; set; } = new CodeInfo();

        public bool IsEmpty()
        {
            // Whitespace-only strings count as blank, the date must be null and the weight exactly
            // zero; a row with only a weight of 0.5 is kept.
            return string.IsNullOrWhiteSpace(PrecedingDocumentModeCode) && string.IsNullOrWhiteSpace(PrecedingDocumentName)
                && string.IsNullOrWhiteSpace(PrecedingDocumentCustomsCode) && string.IsNullOrWhiteSpace(PrecedingDocumentID)
                && PrecedingDocumentDate == null && string.IsNullOrWhiteSpace(PrecedingDocumentNumber)
                && string.IsNullOrWhiteSpace(PrecedingDocumentGoodsNumeric) && NetWeightQuantity == 0
                && string.IsNullOrWhiteSpace(CustomsContryCode);
        }

        /// <summary>Копирует документ (вставка из буфера, документ "для всех товаров").</summary>
        public override void Assign(object source)
        {
            if (source is PrecedingDocumentItem item)
            {
                PrecedingDocumentModeCode = item.PrecedingDocumentModeCode;
                PrecedingDocumentName = item.PrecedingDocumentName;
                PrecedingDocumentCustomsCode = item.PrecedingDocumentCustomsCode;
                PrecedingDocumentID = item.PrecedingDocumentID;
                PrecedingDocumentDate = item.PrecedingDocumentDate;
                PrecedingDocumentNumber = item.PrecedingDocumentNumber;
                PrecedingDocumentGoodsNumeric = item.PrecedingDocumentGoodsNumeric;
                NetWeightQuantity = item.NetWeightQuantity;
                CustomsContryCode = item.CustomsContryCode;
                // A new CodeInfo is built so that this row does not share the source's unit
                // object; editing one row's unit later leaves the other row unchanged. If the
                // source's unit is null, Code and Name become null instead of throwing.
                MeasureUnitQualifier = new CodeInfo { Code = item.MeasureUnitQualifier?.Code, Name = item.MeasureUnitQualifier?.Name };
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
