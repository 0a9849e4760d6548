/*
 * Wraps a parsed act so that exports see only its filled-in services and the totals over them, and
 * calls Recalc once as the act is wrapped. The three totals re-filter the services on each read
 * and add up per-line values that are already rounded to two places, so they equal the sums of the
 * exported lines. A missing act date falls back to the current day.
 */
using System;
using System.Linq;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Акт, прочитанный выгрузкой ЭСФ/АВР из XMLProperties, с итогами по услугам.
    /// </summary>
    public class ActLoad
    {
        public ActLoad(ActDoc act)
        {
            Act = act;
            act.Recalc();
        }

        public ActDoc Act { get; }

        /// <summary>
        /// Услуги без пустых строк-заготовок.
        /// </summary>
        public ActService[] Services
        {
            get { return Act.Services.Where(s => !s.IsEmpty).ToArray(); }
        }

        public decimal TotalWithoutNDS
        {
            // Sums the same per-line properties the export writes per product, so total and line
            // values cannot disagree by rounding.
            get { return Services.Sum(s => s.SumWithoutNDS); }
        }

        public decimal TotalNDS
        {
            get { return Services.Sum(s => s.NDSSum); }
        }

        public decimal Total
        {
            get { return Services.Sum(s => s.Total); }
        }

        public DateTime Date
        {
            get { return Act.ActDate ?? DateTime.Today; }
        }
    }
}
