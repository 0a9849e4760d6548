/*
 * Vehicle record for boxes 18/21/55, owned by the declaration. Four coded properties are backed by
 * public f* fields. Setting a property raises a change notification, while writing the field
 * directly changes the value silently, for example when rows are copied. IsEmpty checks the
 * identification and kind fields to decide whether anything was entered.
 */
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транспортное средство графы 18/21/55 ТД; MainObject - декларация.
    /// Поля f* - значения без уведомления об изменении (копирование строк).
    /// </summary>
    public class TransportMeans : SaveObject
    {
        /// <summary>
        /// Public backing fields: assigning them skips DoPropertyChanged, so bound views don't
        /// refresh until a property setter is used.
        /// </summary>
        public string fTransportKindCode;
        public string fType;
        public string fTransportMarkCode;
        public string fMark;

        public TransportMeans()
        {
        }

        /// <summary>
        /// Stores the owner as MainObject. The parameterless constructor leaves it unset.
        /// </summary>
        public TransportMeans(SaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Страна регистрации.</summary>
        public CodeInfo Country { get; set; } = new CodeInfo();

        /// <summary>Регистрационный номер.</summary>
        public string TransportIdentifier { get; set; }

        public string ActiveTransportIdentifier { get; set; }

        /// <summary>Код вида транспортного средства.</summary>
        public string TransportKindCode
        {
            get { return fTransportKindCode; }
            set { fTransportKindCode = value; DoPropertyChanged(nameof(TransportKindCode)); }
        }

        public string Type
        {
            get { return fType; }
            set { fType = value; DoPropertyChanged(nameof(Type)); }
        }

        /// <summary>Код марки.</summary>
        public string TransportMarkCode
        {
            get { return fTransportMarkCode; }
            set { fTransportMarkCode = value; DoPropertyChanged(nameof(TransportMarkCode)); }
        }

        public string Mark
        {
            get { return fMark; }
            set { fMark = value; DoPropertyChanged(nameof(Mark)); }
        }

        public string TransportMeansNationalityCode { get; set; }

        public bool TransportSign { get; set; }

        public string VIN { get; set; }

        /// <summary>Наименование транспортного средства (графа 55).</summary>
        public string TransportName { get; set; }

        /// <summary>
        /// IsEmpty ignores ActiveTransportIdentifier, TransportMeansNationalityCode, TransportSign
        /// and TransportName, so a record with only those set still counts as empty. Country must
        /// not be null.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(TransportIdentifier) && string.IsNullOrEmpty(Country.Code) && string.IsNullOrEmpty(TransportKindCode)
                    && string.IsNullOrEmpty(TransportMarkCode) && string.IsNullOrEmpty(Mark) && string.IsNullOrEmpty(Type) && string.IsNullOrEmpty(VIN);
            }
        }
    }
}
