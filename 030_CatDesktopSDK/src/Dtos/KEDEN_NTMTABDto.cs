/*
 * Carries one record identified by the string NTM_COD, with a required VALID_FROM and a nullable
 * VALID_TO, an NTM_CAT string named like the key of KEDEN_NTMCATDto, several name strings, a
 * nullable MODIFY_TIME and FLG_REM, a required int NTM_MUL and a FNAME_PR string.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class KEDEN_NTMTABDto
    {
        public string NTM_COD { get; set; }
        public DateTime VALID_FROM { get; set; }
        public DateTime? VALID_TO { get; set; }
        public string NTM_CAT { get; set; }
        public string NTM_NAM { get; set; }
        public string NTM_NAM1 { get; set; }
        public string NTM_NAM2 { get; set; }
        public string NTM_FNAM1 { get; set; }
        public string NTM_FNAM2 { get; set; }
        public string NTM_FNAM3 { get; set; }
        public DateTime? MODIFY_TIME { get; set; }
        public int? FLG_REM { get; set; }
        public int NTM_MUL { get; set; }
        public string FNAME_PR { get; set; }
    }
}
