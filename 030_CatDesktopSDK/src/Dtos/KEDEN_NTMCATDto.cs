/*
 * Carries one record identified by the string NTM_CAT rather than a Guid, with a required
 * VALID_FROM, a nullable VALID_TO, several name strings, a nullable MODIFY_TIME and a nullable int
 * FLG_REM; KEDEN_NTMTABDto carries a field of the same name.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class KEDEN_NTMCATDto
    {
        public string NTM_CAT { get; set; }
        public DateTime VALID_FROM { get; set; }
        public DateTime? VALID_TO { get; set; }
        public string CAT_NAM { get; set; }
        public string CAT_NAM1 { get; set; }
        public string CAT_NAM2 { get; set; }
        public string CAT_FNAM1 { get; set; }
        public string CAT_FNAM2 { get; set; }
        public string CAT_FNAM3 { get; set; }
        public DateTime? MODIFY_TIME { get; set; }
        public int? FLG_REM { get; set; }
    }
}
