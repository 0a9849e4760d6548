/*
 * Permission bits that are ORed into one value; the string converter writes a combined value as
 * its member names separated by commas.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Flags]
    public enum TicketPermission
    {
        /// <summary>
        /// No bits are set, so a value with no permissions serializes as None.
        /// </summary>
        None            = 0,
        GTD_XD3         = 0x0001,
        GTD_SBUH        = 0x0002,
        GTD_CC          = 0x0004,
        GTD_PDF         = 0x0008,
        GTD_BUH_PDF     = 0x0010,
        GTD_INFO_PDF    = 0x0020,
        KDT_PDF         = 0x0040,
        PGC_PDF         = 0x0080,
        TD_XT3          = 0x0100,
        TD_PDF          = 0x0200,
        ACT_CB3         = 0x0400,
        ACT_PDF         = 0x0800,
        ACT_SF          = 0x1000,
        ACT_AWP       = 0x2000
    }
    
}
