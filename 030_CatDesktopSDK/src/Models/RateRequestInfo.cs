/*
 * Immutable pair of a rate type and a hash, both fixed by the constructor.
 */
using Cat.Desktop.SDK.Enums;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestInfo
    {
        public RateType RateType { get; }
        public string Hash { get; }

        public RateRequestInfo(RateType rateType, string hash)
        {
            RateType = rateType;
            Hash = hash;
        }
    }
}
