/*
 * International transport vehicle type row stored in the TransportTypes table with a generated
 * key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TransportTypes")]
    public class sprTransportTypeRec : sprClassifierRec
    {
    }
}
