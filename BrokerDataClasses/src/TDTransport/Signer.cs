using System;
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Лицо, подписавшее декларацию на транспортные средства; дата подписи — дата регистрационного
    /// номера декларации.
    /// </summary>
    public partial class Signer : SaveObject
    {
        private DateTime? fIssueDate;

        public Signer()
        {
        }

        public Signer(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public DateTime? IssueDate
        {
            get { return fIssueDate; }
            set { fIssueDate = value; DoPropertyChanged(nameof(IssueDate)); }
        }
    }
}
