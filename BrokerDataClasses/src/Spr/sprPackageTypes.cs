/*
 * Cargo and packing kinds dictionary, registered under the name PackingViews, whose records are
 * edited in the DlgPackageTypeCode dialog.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary(Name = "PackingViews")]
    public class sprPackageTypes : sprClassifier<sprPackageTypesRec>
    {
        public sprPackageTypes()
            : base((int)DictionarysID.sprTravelerPackTypes, "Виды груза, упаковки")
        {
            TypeEditDlgName = "Broker.SprDlg.DlgPackageTypeCode";
        }
    }
}
