using System;

namespace BrokerDataClasses.StatementDT
{
    public partial class StatementDT
    {
        /// <summary>
        /// Дата, на которую берутся справочники и ставки документа.
        /// </summary>
        public DateTime DateCalculate { get; set; }

        /// <summary>
        /// Графа 22: валюта и общая фактурная стоимость.
        /// </summary>
        public G22 g22 { get; set; } = new G22();
    }
}
