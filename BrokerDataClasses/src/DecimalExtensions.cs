using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Расширения для сумм и ставок документов.
    /// </summary>
    public static class DecimalExtensions
    {
        /// <summary>
        /// Число, округлённое до decimals знаков, без хвостовых нулей дробной части (0.12500, 3 -> 0.125).
        /// </summary>
        public static decimal Normalize(this decimal value, int decimals)
        {
            return Utils.Round(value, decimals).Normalize();
        }
    }
}
