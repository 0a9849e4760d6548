/*
 * Holds one ticket: its message and flags, sender contact and organization fields, the document it
 * refers to, a permission, mail addresses, three sent flags and attached files. DeclarationId is
 * nullable, so a ticket can exist with no linked declaration.
 */
using System;
using Cloud.SDK.Enums;

namespace Cloud.SDK.Models.Share
{
    public class TicketModel
    {
        public Guid Id { get; set; }

        public bool ForSupport { get; set; }
        public bool IsWhatsApp { get; set; }
        public string Message { get; set; }

        public string Phone { get; set; }
        public int CustomerId { get; set; }
        public string BIN { get; set; }
        public string Organization { get; set; }
        public string Workplace { get; set; }

        public Cloud.Dto.DocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public Guid? DeclarationId { get; set; }
        public bool IsRelationDocumentExists { get; set; }
        public int Version { get; set; }
        public bool IsSender { get; set; }
        public TicketPermission Permission { get; set; }

        public string EmailTo { get; set; }
        public string EmailFrom { get; set; }
        public string Person { get; set; }

        /// <summary>
        /// The three sent flags are set independently, and none implies another.
        /// </summary>
        public bool IsMailSent { get; set; }
        public bool IsBuhMailSent { get; set; }
        public bool IsSupportMailSent { get; set; }

        public DateTime DateCreated { get; set; }

        public TicketFileModel[] Files { get; set; }
    }
}
