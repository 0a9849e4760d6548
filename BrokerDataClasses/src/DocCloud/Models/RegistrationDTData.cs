namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Данные регистрации ДТ: номер из трёх частей (код поста, дата, порядковый номер) и состояние.
    /// </summary>
    public class RegistrationDTData
    {
        public DocumentStatus Status { get; set; }

        public bool IsStatusSynchronized { get; set; }

        public string RegNum1 { get; set; }

        public string RegNum2 { get; set; }

        public string RegNum3 { get; set; }
    }
}
