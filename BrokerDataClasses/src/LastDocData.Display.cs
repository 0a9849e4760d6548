namespace BrokerDataClasses
{
    public partial class LastDocData
    {
        /// <summary>
        /// Строка списка стартовой страницы (ListBox без шаблона показывает ToString): имя и дата.
        /// </summary>
        public override string ToString()
        {
            return Name + "  " + Date;
        }
    }
}
