/*
 * Security-measures classifier row stored in the SecurityMeasures table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "SecurityMeasures")]
    public class sprSecuretyMeasuresRec : sprClassifierRec
    {
    }
}
