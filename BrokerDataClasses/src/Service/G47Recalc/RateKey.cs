// Plain stand-in of the absent customs-payment engine: the key by which its new mechanism collects rates.
using System;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Ключ ставок: вид ставки, код ТН ВЭД, дата, страна (Guid.Empty - без отбора по стране) и признак вывоза.
    /// Равные ключи - равные поля.
    /// </summary>
    public readonly struct RateKey : IEquatable<RateKey>
    {
        public RateKey(RateType rateType, string tnved, DateTime date, Guid countryId, bool isExport)
        {
            RateType = rateType;
            Tnved = tnved;
            Date = date;
            CountryId = countryId;
            IsExport = isExport;
        }

        public RateType RateType { get; }

        public string Tnved { get; }

        public DateTime Date { get; }

        public Guid CountryId { get; }

        public bool IsExport { get; }

        public bool Equals(RateKey other)
        {
            return RateType == other.RateType && Tnved == other.Tnved && Date == other.Date
                && CountryId == other.CountryId && IsExport == other.IsExport;
        }

        public override bool Equals(object obj)
        {
            return obj is RateKey other && Equals(other);
        }

        public override int GetHashCode()
        {
            return ((int)RateType * 397) ^ (Tnved?.GetHashCode() ?? 0) ^ Date.GetHashCode() ^ CountryId.GetHashCode() ^ IsExport.GetHashCode();
        }
    }
}
