using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отчёты программы (окно отчётов).
    /// </summary>
    public class ReportList : BindingList<ReportInfo>
    {
        /// <summary>
        /// Заполняет список отчётами программы.
        /// </summary>
        public void Load()
        {
            Clear();
            Add(new DeclarationsReport(ReportID.DTJournal, 2, "Журнал ДТ",
                "Декларации на товары за период: номер, процедура, отправитель, получатель, товары, стоимость и вес.") { Show1CButton = true });
            Add(new DeclarationsReport(ReportID.Transit, 1, "Транзитные декларации",
                "Транзитные декларации за период: номер, отправитель, получатель, товары и вес."));
            Add(new DeclarantsReport());
        }

        /// <summary>
        /// Отчёт с этим ID; null - такого нет.
        /// </summary>
        public ReportInfo GetReport(ReportID id)
        {
            return this.FirstOrDefault(r => r.ID == id);
        }
    }
}
