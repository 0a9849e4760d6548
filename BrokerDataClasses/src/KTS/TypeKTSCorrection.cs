using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Код вида корректировки (графа 1 КТС), выбираемый в справочнике 32: его окно берёт Value
    /// как начальный код, а по OK Assign переносит сюда Value выбранного кода.
    /// </summary>
    public class TypeKTSCorrection : SaveObject
    {
        public TypeKTSCorrection(SaveObject aOwner)
        {
            Owner = aOwner;
        }

        public SaveObject Owner { get; }

        [NeedSave]
        public string Value { get; set; }
    }
}
