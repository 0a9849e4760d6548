namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        // Signs of box 33 (classifier, second resolution, box 33.1-4, CIM), copied from goods item to goods item.
        public string RestrictionSign { get; set; }

        public string RestrictionSign_r2 { get; set; }

        public string g33_1_4 { get; set; }

        public string CIMSign { get; set; }
    }
}
