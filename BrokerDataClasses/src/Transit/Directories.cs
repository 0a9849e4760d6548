namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников упаковки (те же, что открывает графа 31 ДТ).
    /// </summary>
    public static partial class Directories
    {
        /// <summary>Виды упаковки (код 0/1/2...).</summary>
        public const int dPackageTypes = 3;

        /// <summary>Виды упаковки/груза (классификатор).</summary>
        public const int dPackingViews = 5;
    }
}
