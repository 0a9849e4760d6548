namespace BrokerDataClasses
{
    /// <summary>
    /// Строка таблицы расходов по товарам: номер товара в таблице и признак итогового товара списка.
    /// </summary>
    public interface ITableCostGoody
    {
        bool IsTotalGoody { get; }

        string GoodyNumForTable { get; }
    }
}
