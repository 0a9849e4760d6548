/*
 * Special-simplification classifier row stored in the SpecialSimplifiedForms table with a
 * generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "SpecialSimplifiedForms")]
    public class sprSpecialSimplifiedFormRec : sprClassifierRec
    {
    }
}
