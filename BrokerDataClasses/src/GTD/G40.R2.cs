using System;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 40 принадлежит товару (MainObject) и заполняется между BeginLoad и EndLoad.
    /// </summary>
    public partial class G40 : SaveObject
    {
        /// <summary>Текст графы: строки "код таможни/дата ддММгг/номер/номер товара" через "; ".</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = string.Join("; ", List.Select(d => string.Join("/", new[]
            {
                d.CodeCustom,
                d.DocDate == DateTime.MinValue ? null : d.DocDate.ToString("ddMMyy"),
                d.DocNumber,
                d.GoodNumber
            }.Where(s => !string.IsNullOrEmpty(s)))).Where(s => s.Length > 0));
        }

        /// <summary>
        /// Удаляет строки без кода таможни, номера, кода и наименования документа, номера товара и
        /// даты.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (DocG40 doc in List.Where(d => string.IsNullOrEmpty(d.CodeCustom) && string.IsNullOrEmpty(d.DocNumber) && string.IsNullOrEmpty(d.DocCode)
                && string.IsNullOrEmpty(d.DocName) && string.IsNullOrEmpty(d.GoodNumber) && d.DocDate == DateTime.MinValue).ToList())
            {
                List.Remove(doc);
            }
        }
    }
}
