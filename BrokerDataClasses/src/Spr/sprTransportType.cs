/*
 * Classifier of international transport vehicle types, registered under
 * sprTypeTransportIntrerntational and holding sprTransportTypeRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTransportType : sprClassifier<sprTransportTypeRec>
    {
        public sprTransportType()
            : base((int)DictionarysID.sprTypeTransportIntrerntational, "Типы транспортных средств международной перевозки")
        {
        }
    }
}
