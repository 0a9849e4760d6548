namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Редактор описания показывает наименование позиции ТН ВЭД товара.
        /// </summary>
        public bool IsShowTnvedDescvr { get; set; } = true;

        /// <summary>
        /// Регистрационный номер вводится только у товара, не входящего в список товаров.
        /// </summary>
        public bool IsNotListGoody_Active
        {
            get { return !(MainObject is GTDGoody goody && goody.IsListGoodys); }
        }

        /// <summary>
        /// Номер таможенного реестра объектов интеллектуальной собственности для КЕДЕН: без пробелов по краям,
        /// пустой номер не хранится.
        /// </summary>
        public void ApplyIpoRegistryDefaultsForKeden()
        {
            IPORegistryNumber = string.IsNullOrWhiteSpace(IPORegistryNumber) ? null : IPORegistryNumber.Trim();
        }
    }
}
