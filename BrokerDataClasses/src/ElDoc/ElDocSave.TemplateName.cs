namespace BrokerDataClasses.ElDoc
{
    public partial class ElDocSave
    {
        /// <summary>
        /// Имя шаблона электронной копии (без пути и расширения).
        /// </summary>
        public string TemplateName { get; set; }
    }
}
