/*
 * Carries one Guid-keyed code-and-name record with int fields named KAZ, RUS, BEL, ARM and KGZ, a
 * required begin date and a nullable end date; these fields are ints here, while GoodsPlacesDto's
 * KAZ, RUS and BEL are bools.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class GoodsTransferDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int KAZ { get; set; }
        public int RUS { get; set; }
        public int BEL { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int ARM { get; set; }
        public int KGZ { get; set; }
    }
}
