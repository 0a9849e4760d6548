namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка: указания по заполнению графы 31 для кода ТН ВЭД товара берутся из справочника указаний, которого в
    /// репозитории нет; указаний нет ни для одного кода (пустая строка - кнопка указаний скрыта).
    /// </summary>
    public class TnvedInstructions
    {
        public string GetInstructions(G31 g31)
        {
            return string.Empty;
        }
    }
}
