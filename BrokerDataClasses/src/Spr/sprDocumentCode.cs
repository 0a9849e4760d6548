using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Коды видов документов» (записи, действующие на дату из параметров).
    /// </summary>
    [Dictionary]
    public class sprDocumentCode : DateRangeDictionary
    {
        public sprDocumentCode()
        {
            ID = 33;
            Name = "Коды видов документов";
            TypeEditDlgName = "Broker.SprDlg.DlgDocumentCode";
            fList = new BindingList<sprDocumentCodeRec>();
            fOriginalList = new BindingList<sprDocumentCodeRec>();
            Load("DocumentCode");
        }

        /// <summary>
        /// Коды документов, действующие на дату справочника.
        /// </summary>
        /// <summary>
        /// Вид документа с этим кодом (пробелы по краям не учитываются); null, если его нет.
        /// </summary>
        public sprDocumentCodeRec GetDocumentCodeByCode(string code)
        {
            if (code == null)
                return null;
            code = code.Trim();
            return fList.Cast<sprDocumentCodeRec>().FirstOrDefault(r => r.Code?.Trim() == code);
        }

        /// <summary>
        /// Виды документов с этими кодами, в порядке списка справочника.
        /// </summary>
        public List<sprDocumentCodeRec> GetDocsByCodes(string[] codes)
        {
            return fList.Cast<sprDocumentCodeRec>().Where(r => codes.Contains(r.Code)).ToList();
        }

        public List<string> GetCodeList()
        {
            return fList.Cast<sprDocumentCodeRec>().Select(r => r.Code).ToList();
        }
    }
}
