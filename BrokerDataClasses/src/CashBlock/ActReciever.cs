/*
 * Ten independent flags A to J, which the invoice export turns into one status letter for each
 * flag that is set.
 */
namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Отметки A–J категории получателя в акте.
    /// </summary>
    public class ActReciever
    {
        public bool A { get; set; }
        public bool B { get; set; }
        public bool C { get; set; }
        public bool D { get; set; }
        public bool E { get; set; }
        public bool F { get; set; }
        public bool G { get; set; }
        public bool H { get; set; }
        public bool I { get; set; }
        public bool J { get; set; }
    }
}
