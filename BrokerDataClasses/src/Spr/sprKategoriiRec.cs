/*
 * Plain classifier record saved to the Categories table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "Categories")]
    public class sprKategoriiRec : sprClassifierRec
    {
    }
}
