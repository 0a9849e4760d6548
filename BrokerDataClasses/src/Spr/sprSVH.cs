/*
 * Sets up the temporary storage warehouse dictionary under the sprWarehauses number, with records
 * edited in Broker.SprDlg.dlgSVH, and loads sprSVHRec rows from the SVH table.
 */
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «СВХ».
    /// </summary>
    [Dictionary]
    public class sprSVH : BaseDictionary
    {
        public sprSVH()
        {
            ID = (int)DictionarysID.sprWarehauses;
            Name = "СВХ";
            TypeEditDlgName = "Broker.SprDlg.dlgSVH";
            fList = new BindingList<sprSVHRec>();
            fOriginalList = new BindingList<sprSVHRec>();
            Load("SVH");
        }
    }
}
