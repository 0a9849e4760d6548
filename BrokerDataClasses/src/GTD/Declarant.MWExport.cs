namespace BrokerDataClasses
{
    public partial class Declarant
    {
        /// <summary>
        /// Наименование организации (то же, что OrganizationName).
        /// </summary>
        public string OrgName
        {
            get { return OrganizationName; }
        }
    }
}
