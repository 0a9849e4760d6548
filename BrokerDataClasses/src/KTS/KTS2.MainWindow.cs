using System.Linq;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        private bool fAutoCalcG47 = true;

        /// <summary>
        /// Платежи графы 47 пересчитываются автоматически: включение вызывает CalcG47Lines товаров (кроме итоговых
        /// товаров списков; заглушка расчёта строит строки НДС только товарам ДТ); смена сообщается странице графы 47.
        /// </summary>
        public bool AutoCalcG47
        {
            get { return fAutoCalcG47; }
            set
            {
                if (fAutoCalcG47 == value)
                    return;
                fAutoCalcG47 = value;
                if (value)
                    GTDGoody.CalcG47Lines(Goodys.Concat(ListGoodys));
                DoPropertyChanged(nameof(AutoCalcG47));
            }
        }

        /// <summary>
        /// Общая таблица расходов КТС (null у КТС, созданных до появления таблиц расходов).
        /// </summary>
        public TableCosts TableCosts { get; set; }

        /// <summary>
        /// Весь документ для столбца XmlProperties (строится BuilXmlProperties).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Sector.Core.NeedSave]
        public string xmlProperties { get; set; }

        public string BuilXmlProperties()
        {
            xmlProperties = DocumentXml.Build(this);
            return xmlProperties;
        }

        /// <summary>
        /// Документ изменён после последнего сохранения (по XML последнего BuilXmlProperties).
        /// </summary>
        public bool isNeedSave()
        {
            return DocumentXml.IsChanged(this);
        }

        /// <summary>
        /// ДТ, к которой относится документ, как её пишет файл документа (автосохранение).
        /// </summary>
        public System.Guid OwnerID_forxml
        {
            get { return OwnerID; }
        }

        public void SaveToFile(string fileName)
        {
            DocumentFile.Write(fileName, DocumentType.KTS, BuilXmlProperties());
        }

        public void LoadFromFile(string fileName)
        {
            LoadFromXmlNode(DocumentFile.Read(fileName, DocumentType.KTS));
        }

        public static void DeleteKTSToTrash(System.Guid id)
        {
            TrashSql.Execute(TrashSql.ToTrash, "KTS", id);
        }
    }
}
