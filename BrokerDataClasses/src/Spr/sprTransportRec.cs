/*
 * Vehicle type code row stored in the Transport table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "Transport")]
    public class sprTransportRec : sprClassifierRec
    {
    }
}
