/*
 * Record of the box 4 document codes, stored in DocsOn.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "DocsOn")]
    public class sprDocsOnRec : sprClassifierRec
    {
    }
}
