/*
 * Routes a directory pick into the packing fields: a record from the package-presence directory
 * sets PackageTypeCode, one from the package-kind directory sets CodeVidPakage, and any other
 * source goes to the base SaveObject.Assign.
 */
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GoodsPacking : SaveObject
    {
        /// <summary>
        /// Выбор из справочников: код наличия упаковки (3) в PackageTypeCode, код вида упаковки (5)
        /// в CodeVidPakage.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprFormPackListRec form)
            {
                PackageTypeCode = form.Code;
                // Notifies bound editors that the code changed; the package-kind branch does the
                // same for CodeVidPakage.
                DoPropertyChanged(nameof(PackageTypeCode));
            }
            else if (source is sprPackageTypesRec kind)
            {
                CodeVidPakage = kind.Code;
                DoPropertyChanged(nameof(CodeVidPakage));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
