/*
 * Declaration-feature classifier row stored in the DeclarationSigns table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "DeclarationSigns")]
    public class sprSignsRec : sprClassifierRec
    {
    }
}
