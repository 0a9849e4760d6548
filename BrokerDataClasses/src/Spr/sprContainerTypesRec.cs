/*
 * Container type record, stored in table ContainerTypes.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ContainerTypes")]
    public class sprContainerTypesRec : sprClassifierRec
    {
    }
}
