using System;
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 48: отсрочка платежей - вид платежа, документ отсрочки (номер, дата) и дата уплаты.
    /// </summary>
    public class G48 : SaveObject
    {
        public G48()
        {
        }

        public G48(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<G48Item> List { get; set; } = new BindingList<G48Item>();

        /// <summary>
        /// Текст графы: строки "вид платежа - номер документа - дата документа - дата уплаты" через "; ".
        /// </summary>
        public string StringValue { get; set; }

        public override void ReCalcStringValue()
        {
            StringValue = string.Join("; ", List.Where(i => !i.IsEmpty()).Select(i => string.Join("-", new[]
            {
                i.VidPl,
                i.NumDoc,
                i.DateDoc == DateTime.MinValue ? null : i.DateDoc.ToString("ddMMyy"),
                i.DateUpl == DateTime.MinValue ? null : i.DateUpl.ToString("ddMMyy")
            }.Where(s => !string.IsNullOrEmpty(s)))));
            DoPropertyChanged(nameof(StringValue));
        }

        /// <summary>
        /// Удаляет незаполненные строки.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (G48Item item in List.Where(i => i.IsEmpty()).ToList())
            {
                List.Remove(item);
            }
        }
    }
}
