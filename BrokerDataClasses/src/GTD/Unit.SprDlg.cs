namespace BrokerDataClasses
{
    public partial class Unit
    {
        /// <summary>Список, из которого взят код: "2064" - ЕДВ ЕАЭС, другой (например "2016") - ЕДИ; пусто - неизвестно.</summary>
        public string ElUnitCodeListId { get; set; }
    }
}
