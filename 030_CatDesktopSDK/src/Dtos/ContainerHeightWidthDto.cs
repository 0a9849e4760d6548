/*
 * Carries one container height-and-width record: a Guid key, a code, and both sizes as millimetre
 * strings.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class ContainerHeightWidthDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string HeightMillimeters { get; set; }
        public string WidthMillimeters { get; set; }
    }
}
