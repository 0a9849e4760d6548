namespace BrokerDataClasses
{
    public partial class CodeInfo
    {
        /// <summary>
        /// Копирует код и наименование (и их формы) записи source.
        /// </summary>
        public void Assign(CodeInfo source)
        {
            if (source == null)
                return;
            Code = source.Code;
            Name = source.Name;
            StringValue = source.StringValue;
            CodeLat2 = source.CodeLat2;
        }
    }
}
