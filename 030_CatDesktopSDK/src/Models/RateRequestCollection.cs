/*
 * Holds at most one RateRequestInfo per RateType. AddRateRequest overwrites any entry already
 * stored for that type instead of throwing, and GetRateRequest returns null for a type that was
 * never added.
 */
using System.Collections.Generic;

using Cat.Desktop.SDK.Enums;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestCollection
    {
        private readonly Dictionary<RateType, RateRequestInfo> _rateRequests;

        public RateRequestCollection()
        {
            _rateRequests = new Dictionary<RateType, RateRequestInfo>();
        }

        public void AddRateRequest(RateType rateType, string hash)
        {
            _rateRequests[rateType] = new RateRequestInfo(rateType, hash);
        }

        public RateRequestInfo GetRateRequest(RateType rateType)
        {
            return _rateRequests.TryGetValue(rateType, out var request) ? request : null;
        }
    }
}
