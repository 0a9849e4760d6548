/*
 * Carries one country record: a Guid key, a code, full and short names, two more code strings, and
 * a validity period whose begin and end dates may both be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class CountryDto
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string CodeLat { get; set; }
        public string CodeLat2 { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
