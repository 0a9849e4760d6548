using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Декларация таможенной стоимости, форма ДТС-2: метод (и базовый метод для метода 6), G8 - сведения о прошлой ДТ.
    /// </summary>
    public partial class DTSout_CUType : BrokerSaveObject
    {
        public string CustomsCostMethodCode { get; set; }

        public string BaseMethodCode { get; set; }

        public G44 G8 { get; set; } = new G44();
    }
}
