/*
 * Each named member is a distinct power of two, so values combine with bitwise OR. None is zero,
 * with no bits set.
 */
using System;

namespace Cloud.SDK.Enums
{
    [Flags]
    public enum TicketPermission
    {
        None = 0,

        GTD_XD3 = 1,

        GTD_SBUH = 2,

        GTD_CC = 4,

        GTD_PDF = 8,

        GTD_BUH_PDF = 16,

        GTD_INFO_PDF = 32,

        KDT_PDF = 64,

        PGC_PDF = 128,

        TD_XT3 = 256,

        TD_PDF = 512,

        ACT_CB3 = 1024,

        ACT_PDF = 2048,

        ACT_SF = 4096,

        ACT_AWP = 8192
    }
}
