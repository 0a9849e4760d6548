/*
 * Temporary-import period code row stored in the TimeImport table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TimeImport")]
    public class sprTimeImportRec : sprClassifierRec
    {
    }
}
