/*
 * Adds the country of origin to the report parameters: both setters store the value and then raise
 * PropertyChanged through the shared OnPropertyChanged, even when the value is unchanged.
 */
using System;

namespace GoodsInfo.ProductInfo
{
    public partial class InputData
    {
        private Guid? countryId;
        private string countryName;

        /// <summary>
        /// Страна происхождения товара (справочник стран); null - не выбрана.
        /// </summary>
        public Guid? CountryID
        {
            get { return countryId; }
            set { countryId = value; OnPropertyChanged("CountryID"); }
        }

        public string CountryName
        {
            get { return countryName; }
            set { countryName = value; OnPropertyChanged("CountryName"); }
        }
    }
}
