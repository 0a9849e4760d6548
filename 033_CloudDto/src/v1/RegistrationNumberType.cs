using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Registration number of a declaration in its three parts: customs office code, date, number.
    /// </summary>
    public class RegistrationNumberType
    {
        public string CustomsCode { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string GTDNumber { get; set; }
    }
}
