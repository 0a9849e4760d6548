using System;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения о ДТ, с которыми работает главное окно (импорт электронной копии, выгрузка, права).
    /// </summary>
    public partial class GTD
    {
        [Sector.Core.NeedSave]
        public string Comment { get; set; }

        /// <summary>
        /// Владелец документа.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid UserID { get; set; }

        /// <summary>
        /// Вид документа в таблице документов (2 — ДТ).
        /// </summary>
        public int fDocTypeID { get; set; }

        /// <summary>
        /// Документ открыт только для чтения.
        /// </summary>
        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// ДТ еще не сохранена в базе.
        /// </summary>
        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        /// <summary>
        /// ДТ загружена из файла ГТМ.
        /// </summary>
        [XmlIgnore]
        public bool isThisImportFromGTM { get; set; }

        /// <summary>
        /// ДТ загружена из контейнера.
        /// </summary>
        [XmlIgnore]
        public bool isThisImportFromContainer { get; set; }

        /// <summary>
        /// ДТС-2, подготовленная к выгрузке для Астаны; сбрасывается перед выгрузкой электронной копии ДТ.
        /// </summary>
        [XmlIgnore]
        public string Dts2Astana { get; set; }

        /// <summary>
        /// Дата создания документа.
        /// </summary>
        [Sector.Core.NeedSave]
        public DateTime CreateDate { get; set; }

        [XmlIgnore]
        public string CreateDateStr
        {
            get { return CreateDate == DateTime.MinValue ? "" : CreateDate.ToString("dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// ДТ аннулирована (параметры ДТ; столбец DT_Anylirovana таблицы GTD).
        /// </summary>
        public bool DT_Anylirovana { get; set; }

        /// <summary>
        /// Не включать ДТ в отчет по иностранным товарам.
        /// </summary>
        public bool ExcludeFromForeignGoodsReport { get; set; }

        /// <summary>
        /// Признак условного выпуска (DTuslovnijvipusk) флажком параметров ДТ.
        /// </summary>
        [XmlIgnore]
        public bool DT_uslovnijvipusk
        {
            get { return DTuslovnijvipusk == 1; }
            set { DTuslovnijvipusk = value ? 1 : 0; }
        }

        /// <summary>
        /// Признак КДТ для отчета (KDTReport) флажком параметров ДТ.
        /// </summary>
        [XmlIgnore]
        public bool DT_KDTforReport
        {
            get { return KDTReport == 1; }
            set { KDTReport = value ? 1 : 0; }
        }

        public string GetNumID()
        {
            return NumID ?? string.Empty;
        }

        /// <summary>
        /// БИН владельца документа (null, если не задан).
        /// </summary>
        public string GetOwnerBIN()
        {
            return string.IsNullOrEmpty(OwnerBIN) ? null : OwnerBIN;
        }

        /// <summary>
        /// Сообщения о курсах валют не показываются (идёт пересчёт без участия пользователя).
        /// </summary>
        [XmlIgnore]
        public bool DontShowMessageRates { get; set; }

        /// <summary>
        /// Заполняет декларацию из документа файла .xd3 (связанные документы файла в нём пропускаются).
        /// </summary>
        public void LoadFromXmlDocument(System.Xml.XmlDocument doc)
        {
            bool loading = IsDataLoading;
            IsDataLoading = true;
            try
            {
                DocumentXml.Load(this, doc.DocumentElement.InnerXml);
                LinkLoadedGoodys();
            }
            finally
            {
                IsDataLoading = loading;
            }
        }

        /// <summary>
        /// Списочные товары итогового товара totalGoodyID.
        /// </summary>
        public System.Collections.Generic.List<GTDGoody> GetListGoodysByTotalID(Guid totalGoodyID)
        {
            return ListGoodys.FindAll(s => s.TotalGoodyID == totalGoodyID);
        }

        /// <summary>
        /// После перестройки списков товаров все товары снова принадлежат документу.
        /// </summary>
        public void ReloadHandlers()
        {
            foreach (GTDGoody goody in Goodys)
                goody.MainObject = this;
            foreach (GTDGoody goody in ListGoodys)
                goody.MainObject = this;
        }
    }
}
