using System.ComponentModel;

namespace BrokerDataClasses.StatementDT
{
    public partial class StatementDT
    {
        /// <summary>Товары заявления.</summary>
        public BindingList<StatementDTGoody> Goodys { get; set; } = new BindingList<StatementDTGoody>();
    }
}
