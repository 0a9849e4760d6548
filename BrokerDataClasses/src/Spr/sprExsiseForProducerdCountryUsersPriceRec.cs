/*
 * Record of a country for the producer excise rate, stored in ExciseProducerCountries.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ExciseProducerCountries")]
    public class sprExsiseForProducerdCountryUsersPriceRec : sprClassifierRec
    {
    }
}
