/*
 * Plain classifier record saved to the Kato table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "Kato")]
    public class sprKatoRec : sprClassifierRec
    {
    }
}
