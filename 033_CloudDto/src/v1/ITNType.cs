namespace Cloud.Dto.v1
{
    /// <summary>
    /// Taxpayer identification of a subject; CountryProgram tells whose numbering applies.
    /// </summary>
    public class ITNType
    {
        public CountryProgram CountryProgram { get; set; }
        public string BIN { get; set; }
        public string RNN { get; set; }
        public string RuIIN { get; set; }
        public string KPP { get; set; }
        public string Kato { get; set; }
    }
}
