/*
 * Carries one Guid-keyed code-and-name record with a required begin date and an end date that may
 * be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class IntellectualPropertyDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
