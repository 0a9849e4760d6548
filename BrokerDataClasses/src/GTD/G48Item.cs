/*
 * Holds one deferral row of box 48 as four plain values and reports whether all of them are blank.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка графы 48: вид платежа, номер и дата документа отсрочки, дата уплаты.
    /// </summary>
    public class G48Item : SaveObject
    {
        public G48Item()
        {
        }

        public G48Item(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string VidPl { get; set; }

        public string NumDoc { get; set; }

        public DateTime DateDoc { get; set; }

        public DateTime DateUpl { get; set; }

        /// <summary>
        /// A row is empty only when both texts are null or whitespace and both dates equal
        /// DateTime.MinValue; G48 leaves such rows out of its text and removes them in ClearEmpty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(VidPl) && string.IsNullOrWhiteSpace(NumDoc) && DateDoc == DateTime.MinValue && DateUpl == DateTime.MinValue;
        }
    }
}
