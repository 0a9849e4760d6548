/*
 * Record of the box 5 document codes, stored in DocsOff.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "DocsOff")]
    public class sprDocsOffRec : sprClassifierRec
    {
    }
}
