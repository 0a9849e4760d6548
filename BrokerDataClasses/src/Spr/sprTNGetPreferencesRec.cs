/*
 * Preference TN VED code row stored in the TNGetPreferences table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TNGetPreferences")]
    public class sprTNGetPreferencesRec : sprClassifierRec
    {
    }
}
