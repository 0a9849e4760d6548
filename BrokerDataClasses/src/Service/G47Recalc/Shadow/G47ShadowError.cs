using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Ошибка сверки: расхождения по товарам или исключения расчёта.
    /// </summary>
    public class G47ShadowError
    {
        public G47ShadowErrorKind Kind { get; set; }

        public List<GoodyDiff> Diffs { get; } = new List<GoodyDiff>();

        public List<G47ShadowException> Exceptions { get; } = new List<G47ShadowException>();
    }
}
