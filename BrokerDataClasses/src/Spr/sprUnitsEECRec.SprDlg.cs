using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprUnitsEECRec
    {
        /// <summary>Категория единицы (2 - длина).</summary>
        [NeedSave]
        public int CategoryId { get; set; }
    }
}
