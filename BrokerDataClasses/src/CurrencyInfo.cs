using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Курс валюты на дату: Rate - за Quantity единиц, RateForEd - за одну единицу.
    /// </summary>
    public partial class CurrencyInfo
    {
        /// <summary>
        /// Состояние курса: действующий, устаревший, введён вручную.
        /// </summary>
        public enum RateType
        {
            MAIN,
            OUTDATED,
            Manual,
            NBRK = MAIN,

            /// <summary>Курс Национального банка (основной).</summary>
            Nbrk = MAIN,

            /// <summary>Курс, заданный извне (вручную).</summary>
            ExternalValue = Manual,
        }

        public RateType Status { get; set; }

        public DateTime Date { get; set; }

        public decimal Rate { get; set; }

        public int Quantity { get; set; }

        public decimal RateForEd
        {
            get { return Quantity == 0 ? Rate : Rate / Quantity; }
        }
    }
}
