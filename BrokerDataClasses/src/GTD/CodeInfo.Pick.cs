using Sector.Core;

namespace BrokerDataClasses
{
    public partial class CodeInfo : SaveObject
    {
        /// <summary>
        /// Выбор из справочника (BaseDictionary.Exec): берёт код и наименование записи
        /// (и буквенный код страны, если он есть у записи); другая графа копируется целиком.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is CodeInfo info)
            {
                Assign(info);
            }
            else if (source != null)
            {
                Code = Read(source, nameof(Code)) ?? Code;
                Name = Read(source, nameof(Name)) ?? Name;
                CodeLat2 = Read(source, nameof(CodeLat2)) ?? CodeLat2;
            }
            DoPropertyChanged(nameof(Code));
            DoPropertyChanged(nameof(Name));
        }

        private static string Read(object source, string name)
        {
            return source.GetType().GetProperty(name)?.GetValue(source, null) as string;
        }
    }
}
