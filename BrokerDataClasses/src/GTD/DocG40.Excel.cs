using System;

namespace BrokerDataClasses
{
    public partial class DocG40
    {
        /// <summary>
        /// Доводит строку, загруженную из Excel: суммы округляются до 2 знаков, вес и количество до 6,
        /// пустая страна таможенного органа - "KZ", ставка НДС - по умолчанию.
        /// </summary>
        public void DoAfterImportFromExcel()
        {
            CustomsCost = Math.Round(CustomsCost, 2);
            CustomMinus = Math.Round(CustomMinus, 2);
            CurUSD = Math.Round(CurUSD, 2);
            CurEUR = Math.Round(CurEUR, 2);
            NetWeight = Math.Round(NetWeight, 6);
            NetWeightQuantity = Math.Round(NetWeightQuantity, 6);
            QuantityCount = Math.Round(QuantityCount, 6);
            if (string.IsNullOrEmpty(CountryCustom))
            {
                CountryCustom = "KZ";
            }
            InitializeDefaultNdsRate();
        }
    }
}
