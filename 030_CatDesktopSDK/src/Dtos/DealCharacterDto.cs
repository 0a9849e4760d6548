/*
 * Carries one Guid-keyed code-and-name record with no validity dates.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class DealCharacterDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
