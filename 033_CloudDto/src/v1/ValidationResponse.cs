using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Interrupted is true when validation stopped early, so Result may be incomplete.
    /// </summary>
    public class ValidationResponse: BaseResponse
    {
        public ValidationResult[] Result { get; set; }
        public bool Interrupted { get; set;}
    }

    /// <summary>
    /// Представляет результат валидации экземпляра объекта
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Категория ошибки
        /// </summary>
        public ImportanceLevel ImportanceLevel { get; set; }

        /// <summary>
        /// Код ошибки
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string Message { get; set; }
        
        /// <summary>
        /// Заголовок справки
        /// </summary>
        public string UrlTitle { get; set; }
        
        /// <summary>
        /// Строка с описанием справки Формат url"?"array url"|"
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Номер товара, если ошибка относится к нему
        /// </summary>
        public int GoodsNumber { get; set; }

        /// <summary>
        /// Номер графы, к котороый относится ошибка. Если номер графы относится к Товару,
        /// должен быть указан номер товара
        /// </summary>
        public Box Box { get; set; }
    }

    /// <summary>
    /// Metadata of a file attached to a ticket.
    /// </summary>
    public class TicketFileModel
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long Length { get; set; }
    }

    /// <summary>
    /// Exists is false when the file is gone; Url should then not be used.
    /// </summary>
    public class TicketFileUrl
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
        public bool Exists { get; set; }
    }

    /// <summary>
    /// Ticket with delivery flags showing which emails were already sent.
    /// </summary>
    public class TicketModel
    {
        public Guid Id { get; set; }
        public bool ForSupport { get; set; }
        /// <summary>
        /// В случае если отправка из тикета произошла в WhatsApp
        /// </summary>
        public bool IsWhatsApp { get; set; }
        public string Message { get; set; }
        public string Phone { get; set; }
        public int CustomerId { get; set; }
        public string BIN { get; set; }
        public string Organization { get; set; }
        public string Workplace { get; set; }
        public DocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public Guid? DeclarationId { get; set; }
        public bool IsRelationDocumentExists { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// Если это таможенный брокер, а не декларант
        /// </summary>
        public bool IsSender { get; set; }
        public TicketPermission Permission { get; set; }
        public string EmailTo { get; set; }
        public string EmailFrom { get; set; }
        public string Person { get; set; }
        public bool IsMailSent { get; set; }
        public bool IsBuhMailSent { get; set; }
        public bool IsSupportMailSent { get; set; }
        public DateTime DateCreated { get; set; }
        public TicketFileModel[] Files { get; set; }
    }
}
