using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// Платежи графы 47 пересчитываются заново по запросу пользователя: перед пересчётом спросить, очищать ли
        /// введённые вручную строки.
        /// </summary>
        [XmlIgnore]
        public bool needDialogClearPayments { get; set; }

        /// <summary>
        /// Запрос пересчёта графы 47 всех товаров и списочных товаров (новый механизм); с forceFullReassign
        /// строки назначаются заново.
        /// </summary>
        public void RequestG47RecalcNew(bool forceFullReassign)
        {
            foreach (PGCGoody goody in Goodys.Concat(ListGoodys).ToList())
                goody.RequestG47Recalc(forceFullReassign);
        }

        /// <summary>
        /// Графа 47 товара расчёта обеспечения: копии строк графы 47 товара декларации, пока их не пересчитают.
        /// </summary>
        private static G47PGC GuaranteeG47(PGCGoody owner, G47 source)
        {
            G47PGC g47 = new G47PGC(owner) { IsCombineDutyAdvalor = source.IsCombineDutyAdvalor };
            foreach (G47Item item in source.List)
            {
                G47Item line = (G47Item)item.ShallowCopy();
                line.MainObject = g47;
                g47.List.Add(line);
            }
            return g47;
        }

        /// <summary>
        /// Ставки графы 47 всех товаров и списочных товаров подбираются заново (старый механизм).
        /// </summary>
        public void ReSelectG47Rates(bool force)
        {
            foreach (PGCGoody goody in Goodys.Concat(ListGoodys).ToList())
                goody.GetRates(force);
        }
    }
}
