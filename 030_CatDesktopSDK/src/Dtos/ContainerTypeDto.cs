/*
 * Carries one container type record: a Guid key, a code and its description.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class ContainerTypeDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
