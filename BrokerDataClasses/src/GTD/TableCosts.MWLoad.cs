namespace BrokerDataClasses
{
    public partial class TableCosts
    {
        /// <summary>
        /// Направление процедуры декларации, для которой считается таблица.
        /// </summary>
        public Direction Regim { get; set; } = Direction.None;
    }
}
