/*
 * Carries one code-and-name record with a required begin date and a nullable end date; its key is
 * an Int32, not a Guid like the sibling records.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class DeliveryTermsDto
    {
        public Int32 ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
