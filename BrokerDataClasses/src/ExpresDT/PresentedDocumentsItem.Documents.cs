/*
 * Adds a name, a country and validity dates to a presented document, and overrides Assign so that
 * copying takes every field of another item.
 */
using System;

namespace BrokerDataClasses.ExpresDT
{
    public partial class PresentedDocumentsItem
    {
        /// <summary>Наименование документа, страна, сроки его действия (таблица документов книжки МДП).</summary>
        public string PrDocumentName { get; set; }

        /// <summary>
        /// IsEmpty checks only the mode code, number and date, so an item holding just these extra
        /// fields still counts as empty, and RemoveBlankRows drops it.
        /// </summary>
        public string PrCountryCode { get; set; }

        public DateTime? DocumentBeginActionsDocument { get; set; }

        public DateTime? DocumentEndActionsDate { get; set; }

        /// <summary>Копирует документ (вставка из буфера, документ "для всех товаров").</summary>
        public override void Assign(object source)
        {
            // For another PresentedDocumentsItem all seven fields are copied, nulls included, so
            // the target matches the source exactly in them. Any other source type goes to the
            // base Assign.
            if (source is PresentedDocumentsItem item)
            {
                PrPresentedDocumentModeCode = item.PrPresentedDocumentModeCode;
                PrDocumentNumber = item.PrDocumentNumber;
                PrDocumentDate = item.PrDocumentDate;
                PrDocumentName = item.PrDocumentName;
                PrCountryCode = item.PrCountryCode;
                DocumentBeginActionsDocument = item.DocumentBeginActionsDocument;
                DocumentEndActionsDate = item.DocumentEndActionsDate;
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
