namespace BrokerDataClasses
{
    public partial class GTDGoody : ITableCostGoody
    {
        /// <summary>
        /// Номер товара в таблицах (для товаров списков - "номер итогового.номер в списке").
        /// </summary>
        public string GoodyNumForTable { get; set; }

        // Доли строк общей таблицы расходов (графы 13а-24 ДТС-1), приходящиеся на товар.
        public decimal TableCostG13a { get; set; }

        public decimal TableCostG13b { get; set; }

        public decimal TableCostG14a { get; set; }

        public decimal TableCostG14b { get; set; }

        public decimal TableCostG14v { get; set; }

        public decimal TableCostG14g { get; set; }

        public decimal TableCostG15 { get; set; }

        public decimal TableCostG16 { get; set; }

        public decimal TableCostG17 { get; set; }

        public decimal TableCostG18 { get; set; }

        public decimal TableCostG19 { get; set; }

        public decimal TableCostG21 { get; set; }

        public decimal TableCostG22 { get; set; }

        public decimal TableCostG23 { get; set; }

        public decimal TableCostEX11 { get; set; }
    }
}
