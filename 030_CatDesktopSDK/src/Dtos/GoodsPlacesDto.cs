/*
 * Carries one Guid-keyed record whose code is an int, with boolean flags named KAZ, RUS and BEL, a
 * required begin date and a nullable end date.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class GoodsPlacesDto
    {
        public Guid ID { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public bool KAZ { get; set; }
        public bool RUS { get; set; }
        public bool BEL { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
