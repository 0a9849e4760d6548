using System;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class G44_Data
    {
        /// <summary>
        /// Автозаполнение документа по его коду из справочника видов документов (на дату документа
        /// ДТ): наименование вида документа. При onlyEmpty заполняется только пустое наименование.
        /// </summary>
        public void G44_AutoFill(bool onlyEmpty)
        {
            if (string.IsNullOrWhiteSpace(DocumentCode) || (onlyEmpty && !string.IsNullOrWhiteSpace(DocumentName)))
                return;
            var dictionary = AppData.Dictionarys.GetDictionary((int)DictionaryTypes.sprDocumentCode, GTDService.GetDocumentDate(this)) as sprDocumentCode;
            sprDocumentCodeRec rec = dictionary?.GetDocumentCodeByCode(DocumentCode);
            if (rec != null)
                DocumentName = rec.Name;
        }

        /// <summary>
        /// Тот же документ (краткое сравнение): код, номер и дата документа.
        /// </summary>
        public bool EqualsShot(G44_Data other)
        {
            return other != null
                && string.Equals((DocumentCode ?? "").Trim(), (other.DocumentCode ?? "").Trim(), StringComparison.Ordinal)
                && string.Equals((DocumentNum ?? "").Trim(), (other.DocumentNum ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                && DocumentDate.Date == other.DocumentDate.Date;
        }
    }
}
