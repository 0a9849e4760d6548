namespace BrokerDataClasses
{
    public partial class G54
    {
        /// <summary>
        /// Телефоны лица, заполнившего ДТ (строкой, как в контактах).
        /// </summary>
        public string GetFillerContactPhone()
        {
            return Contacts?.ContactPhonesStr ?? "";
        }
    }
}
