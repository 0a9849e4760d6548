namespace BrokerDataClasses.Spr
{
    public partial class sprTnved
    {
        /// <summary>
        /// Наименование позиции ТН ВЭД по десятизначному коду; пусто, если кода нет в справочнике.
        /// </summary>
        public string GetNameByCode10(string code)
        {
            return GetTnvedRecByCode(code, false)?.Name ?? string.Empty;
        }
    }
}
