/*
 * Transport kind row stored in the TransportKinds table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TransportKinds")]
    public class sprTransportKindsRec : sprClassifierRec
    {
    }
}
