using System.ComponentModel;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Пользователи для выбора в отчёте.
    /// </summary>
    public partial class ReportUserList : BindingList<ReportUser>
    {
    }
}
