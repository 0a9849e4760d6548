namespace BrokerDataClasses
{
    /// <summary>
    /// Столбцы реестра ДТ (таблица GTD), которые показывают окно открытия документа и выгрузка реестра в Excel.
    /// </summary>
    public partial class DocData
    {
        /// <summary>
        /// Признак КДТ для отчета (KDTReport = 1).
        /// </summary>
        public bool KDTReport { get; set; }

        /// <summary>
        /// Описание товаров ДТ.
        /// </summary>
        public string GoodDescription { get; set; }

        public decimal TotalCustomsCost { get; set; }

        public decimal TotalWeightNetto { get; set; }

        public decimal TotalWeightBrutto { get; set; }

        /// <summary>
        /// Условный выпуск (DTuslovnijvipusk = 1).
        /// </summary>
        public bool UslVipusk { get; set; }

        /// <summary>
        /// ДТ аннулирована.
        /// </summary>
        public bool DT_Anylirovana { get; set; }

        public string ContainersDescription { get; set; }

        /// <summary>
        /// БИН владельца документа в облаке.
        /// </summary>
        public string OwnerBIN { get; set; }

        /// <summary>
        /// Документ есть только в облаке.
        /// </summary>
        public bool IsCloudOnly { get; set; }

        public DtResolution Resolution { get; set; }
    }
}
