/*
 * Transport kinds classifier registered under sprKindTransport and holding sprTransportKindsRec
 * rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTransportKinds : sprClassifier<sprTransportKindsRec>
    {
        public sprTransportKinds()
            : base((int)DictionarysID.sprKindTransport, "Виды транспорта")
        {
        }
    }
}
