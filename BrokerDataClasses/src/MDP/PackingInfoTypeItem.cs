/*
 * A row of packing data: PackingInfo.RemoveBlankRows drops it when IsEmpty is true, and Assign
 * fills its code from a package-type record or otherwise passes the source to SaveObject's own
 * Assign.
 */
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Строка сведений об упаковке (грузовых местах) товара: вид, количество, часть места, описание.
    /// </summary>
    public class PackingInfoTypeItem : SaveObject
    {
        public PackingInfoTypeItem()
        {
        }

        public PackingInfoTypeItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PackingCode { get; set; }

        public decimal PackingQuantity { get; set; }

        public decimal PackagePartQuantity { get; set; }

        public string PackingDescription { get; set; }

        public bool IsEmpty()
        {
            // A row is blank only if all four fields are blank, and whitespace counts as blank:
            // code " " with quantity 0 is empty, while quantity 1 alone keeps the row.
            return string.IsNullOrWhiteSpace(PackingCode) && PackingQuantity == 0 && PackagePartQuantity == 0
                && string.IsNullOrWhiteSpace(PackingDescription);
        }

        /// <summary>Выбор из справочника видов упаковки (5): код вида.</summary>
        public override void Assign(object source)
        {
            if (source is sprPackageTypesRec kind)
            {
                PackingCode = kind.Code;
                // The notification is raised for PackingCode alone, since it is the only field
                // this branch changes.
                DoPropertyChanged(nameof(PackingCode));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
