/*
 * Adds one on/off setting, IsNDS8, to the box 47 settings.
 */
namespace BrokerDataClasses
{
    public partial class G47Property
    {
        public bool IsNDS8 { get; set; }
    }
}
