/*
 * Registration number split into three parts, with the middle part a DateTime, plus a BIN.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationCheckNumberRequest
    {
        public string BIN { get; set; }
        public string RegNum1 { get; set; }
        public DateTime RegNum2 { get; set; }
        public string RegNum3 { get; set; }
    }
}
