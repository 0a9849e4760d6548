using System.ComponentModel;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Строка отчёта массовой загрузки деклараций: копия из набора и итог её загрузки.
    /// </summary>
    public class ImportDtCollectionItem
    {
        public enum StatusEnum
        {
            Success,
            NoRegistrationData,
            Error
        }

        [DisplayName("Файл")]
        public string FileName { get; set; }

        [DisplayName("№ (гр.А)")]
        public string DocumentNumber { get; set; }

        [Browsable(false)]
        public StatusEnum Status { get; set; }

        /// <summary>
        /// Декларация загружена (в том числе без регистрационных данных).
        /// </summary>
        [DisplayName("Успешно")]
        public bool IsSuccess
        {
            get { return Status != StatusEnum.Error; }
        }

        [DisplayName("Сообщение")]
        public string Message { get; set; }
    }
}
