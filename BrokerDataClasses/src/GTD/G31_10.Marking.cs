namespace BrokerDataClasses
{
    public partial class G31_10
    {
        /// <summary>
        /// Прежний код маркировки в 31.10 проставляется автоматически.
        /// </summary>
        public bool NeedAutoSetOldMarkingCode { get; set; }
    }
}
