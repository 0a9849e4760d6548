/*
 * Carries the same Guid-keyed code-and-name shape as KategoryBeforeSubmissionDto, adding a byte
 * Type field; the begin date is required, the end date nullable.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class KategoryDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public byte Type { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
