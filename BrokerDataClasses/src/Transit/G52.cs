/*
 * One graph 52 measure row, held as a code and name pair, optionally owned by the declaration.
 */
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Строка графы 52 ТД: код меры (гарантии); MainObject - декларация.
    /// </summary>
    public partial class G52 : SaveObject
    {
        public G52()
        {
        }

        public G52(SaveObject owner)
        {
            MainObject = owner;
        }

        public CodeInfo MeasureCode { get; set; } = new CodeInfo();

        public bool IsEmpty()
        {
            // Only null or "" counts as blank here; a whitespace code or name makes the row
            // non-empty.
            return string.IsNullOrEmpty(MeasureCode.Code) && string.IsNullOrEmpty(MeasureCode.Name);
        }
    }
}
