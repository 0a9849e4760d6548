/*
 * Prohibition-sign classifier row stored in the SignsProhibitions table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "SignsProhibitions")]
    public class sprSignsProhibitionsRec : sprClassifierRec
    {
    }
}
