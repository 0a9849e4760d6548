/*
 * One constructor takes no owner, and the other passes the owning KTS2 to GTDGoody.
 */
namespace BrokerDataClasses.KTS
{
    public partial class KTSGoody2
    {
        public KTSGoody2()
        {
        }

        public KTSGoody2(KTS2 kts) : base(kts)
        {
        }
    }
}
