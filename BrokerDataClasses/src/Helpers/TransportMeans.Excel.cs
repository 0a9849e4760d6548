using System;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class TransportMeans
    {
        /// <summary>
        /// Приводит вид ТС, загруженный из Excel, к справочнику 58: по коду ставится наименование,
        /// а без кода код ищется по наименованию (без учёта регистра). Не найденное остаётся как есть.
        /// </summary>
        public void DoAfterImportFromExcel()
        {
            if (!AppData.Dictionarys.IsLoaded || !AppData.Dictionarys.ExistDictionary(58))
            {
                return;
            }
            foreach (sprTransportKindsRec item in AppData.Dictionarys.GetDictionary(58).List)
            {
                bool found = string.IsNullOrEmpty(TransportKindCode)
                    ? !string.IsNullOrEmpty(Type) && string.Equals(item.Name, Type, StringComparison.OrdinalIgnoreCase)
                    : item.Code == TransportKindCode;
                if (found)
                {
                    TransportKindCode = item.Code;
                    Type = item.Name;
                    return;
                }
            }
        }
    }
}
