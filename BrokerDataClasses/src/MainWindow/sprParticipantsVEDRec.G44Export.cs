namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        // The participant's documents 08034 / 08035 are put into box 44 of the goods without them.
        public bool IsG44ExportSet34 { get; set; }

        public bool IsG44ExportSet35 { get; set; }
    }
}
