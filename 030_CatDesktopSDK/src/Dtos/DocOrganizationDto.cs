/*
 * Carries only a Guid key and a name for one organization record.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class DocOrganizationDto
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
