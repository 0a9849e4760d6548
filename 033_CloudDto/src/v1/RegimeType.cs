/*
 * Procedure details: a Direction value, which defaults to None, plus procedure, mode code, mode
 * name and electronic sign strings.
 */
namespace Cloud.Dto.v1
{
    public class RegimeType
    {
        public Direction Direction { get; set; }
        public string CustomsProcedure { get; set; }
        public string CustomsModeCode { get; set; }
        public string CustomsModeName { get; set; }
        public string ElectronicDocumentSign { get; set; }
    }
}
