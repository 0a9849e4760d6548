using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Расхождение строки гр.47 товара (Key - вид платежа и его номер среди строк этого вида).
    /// </summary>
    public class G47LineDiff
    {
        public string Key { get; set; }

        public G47LineDiffKind Kind { get; set; }

        public List<G47FieldDiff> Fields { get; } = new List<G47FieldDiff>();
    }
}
