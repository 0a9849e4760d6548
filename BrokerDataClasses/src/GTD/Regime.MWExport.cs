namespace BrokerDataClasses
{
    public partial class Regime
    {
        /// <summary>
        /// Направление процедуры для отчётов: "ИМ" - импорт, "ЭК" - экспорт, иначе пусто.
        /// </summary>
        public string DirectionName
        {
            get { return Direction == Direction.Import ? "ИМ" : Direction == Direction.Export ? "ЭК" : ""; }
        }
    }
}
