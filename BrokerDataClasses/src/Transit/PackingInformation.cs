using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения об упаковке товара (вид упаковки и количество) в списке GoodsPacking.
    /// </summary>
    public class PackingInformation : SaveObject
    {
        public PackingInformation()
        {
        }

        public PackingInformation(SaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Код вида упаковки.</summary>
        public string Code { get; set; }

        /// <summary>Наименование вида упаковки.</summary>
        public string Description { get; set; }

        public int Quantity { get; set; }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Description) && Quantity == 0; }
        }

        /// <summary>Выбор из справочника видов упаковки (5): код вида.</summary>
        public override void Assign(object source)
        {
            if (source is sprPackageTypesRec kind)
            {
                Code = kind.Code;
                DoPropertyChanged(nameof(Code));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
