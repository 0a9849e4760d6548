using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Расхождения товара: поля товара и строки его гр.47.
    /// </summary>
    public class GoodyDiff
    {
        public int GoodyNum { get; set; }

        public List<G47FieldDiff> GoodyFields { get; } = new List<G47FieldDiff>();

        public List<G47LineDiff> Lines { get; } = new List<G47LineDiff>();
    }
}
