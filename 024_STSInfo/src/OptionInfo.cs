/*
 * Local copy of one licensed option packet. Its flags recognise particular packets by id or by
 * exact name, and either match is enough.
 */
using System;

namespace STS.Info
{
    public class OptionInfo
    {
        public int PacketId { get; set; }

        public string PacketName { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime AdvanceDate { get; set; }

        public bool IsCloudDB => PacketId == 19 || PacketName == @"Облачная база данных";

        public bool IsCloudService => PacketId == 22 || PacketName == @"Облачный сервис";

        public bool IsPromoExpertVed => PacketId == 23 || PacketName == @"Промо Эксперт ВЭД+";

        public string DisplayPacket => $"{PacketName}:";
    }
}
