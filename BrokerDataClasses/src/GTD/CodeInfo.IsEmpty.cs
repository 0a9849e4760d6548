namespace BrokerDataClasses
{
    public partial class CodeInfo
    {
        /// <summary>
        /// В графе нет ни кода, ни наименования.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name);
        }
    }
}
