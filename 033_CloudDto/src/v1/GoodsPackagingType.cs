namespace Cloud.Dto.v1
{
    /// <summary>
    /// Упаковка
    /// </summary>
    public class GoodsPackagingType
    {
        /// <summary>
        /// Код вида упаковки
        /// </summary>
        public string PakageTypeCode { get; set; }

        /// <summary>
        /// Количество мест
        /// </summary>
        public int PakageQuantity { get; set; }

        /// <summary>
        /// Кол-во частей
        /// </summary>
        public int PakagePartQuantity { get; set; }

        /// <summary>
        /// Характер перевозимого груза
        /// </summary>
        public string RBCargoKind { get; set; }

        /// <summary>
        /// Код упаковки
        /// </summary>
        public string PackageCode { get; set; }

        /// <summary>
        /// Информация об упаковке (вид/кол-во/описание)
        /// </summary>
        public PackingInformationType[] PackingInformation { get; set; }

        /// <summary>
        /// Информация об упаковке (вид/кол-во/описание), отображение
        /// </summary>
        public string DisplayPackingInformation { get; set; }

        /// <summary>
        /// Данные о поддоне (вид/кол-во/описание)
        /// </summary>
        public PackingInformationType[] PalleteInformation { get; set; }

        /// <summary>
        /// Данные о поддоне (вид/кол-во/описание), отображение
        /// </summary>
        public string DisplayPalleteInformation { get; set; }
        
        /// <summary>
        /// Данные о потребительской упаковке (вид/кол-во/описание)
        /// </summary>
        public PackingInformationType[] UnitPackInfo { get; set; }
        
        /// <summary>
        /// Данные о потребительской упаковке (вид/кол-во/описание), отображение
        /// </summary>
        public string DisplayUnitPackInfo { get; set; }
        
        /// <summary>
        /// Данные об упаковке груза (вид/кол-во/описание)
        /// </summary>
        public PackingInformationType[] CargoInfo { get; set; }
        
        /// <summary>
        /// Данные об упаковке груза (вид/кол-во/описание), отображение
        /// </summary>
        public string DisplayCargoInfo { get; set; }
    }
}
