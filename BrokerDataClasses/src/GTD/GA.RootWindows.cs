namespace BrokerDataClasses
{
    public partial class GA
    {
        /// <summary>
        /// Код таможенного органа регистрации.
        /// </summary>
        public string TO { get; set; }

        /// <summary>
        /// Порядковый номер декларации.
        /// </summary>
        public string Num { get; set; }

        /// <summary>
        /// Регистрационный номер "код ТО/ддММгг/номер"; пустая строка, если код и номер не заданы.
        /// </summary>
        public string StringValue
        {
            get
            {
                if (string.IsNullOrEmpty(TO) && string.IsNullOrEmpty(Num))
                    return "";
                return $"{TO}/{Date:ddMMyy}/{Num}";
            }
        }
    }
}
