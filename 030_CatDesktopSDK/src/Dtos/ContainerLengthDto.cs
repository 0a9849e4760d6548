/*
 * Carries one container length record: a Guid key, a code, and the length in millimetres as a
 * string.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class ContainerLengthDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string LengthMillimeters { get; set; }
    }
}
