using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Экспресс-ДТ в базе: строка таблицы [ExpresDT] хранит ключ, владельца, номер, вид (3 - документ,
    /// 1000 - шаблон) и столбцы списка (отправитель и получатель первой отправки, общая накладная,
    /// число товаров); весь документ - в XmlProperties. Файл .xd3 - те же элементы в корне Root
    /// с заголовком DocumentType="11".
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ExpresDT", IsHistoryTable = false)]
    public partial class ExpresDT
    {
        /// <summary>Вид записи: документ.</summary>
        public const int DocTypeDocument = 3;

        /// <summary>Вид записи: шаблон.</summary>
        public const int DocTypeTemplate = 1000;

        /// <summary>Вид документа в заголовке файла .xd3 экспресс-ДТ (его же пишет выгрузка из списка).</summary>
        private const int FileDocumentType = 11;

        private string fNumID;
        private string fSavedXml;

        [NeedSave]
        public Guid ID { get; set; }

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        [NeedSave]
        public string Comment { get; set; }

        [NeedSave]
        public string NumID
        {
            get { return fNumID; }
            set { fNumID = value?.Trim(); DoPropertyChanged(nameof(NumID)); DoPropertyChanged(nameof(HeaderName)); }
        }

        [NeedSave]
        [XmlIgnore]
        public int DocTypeID { get; set; } = DocTypeDocument;

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        [NeedSave]
        private string SenderName
        {
            get { return Cut(ShipmentInfo.FirstOrDefault()?.Consignor?.OrganizationName, 1500); }
        }

        [NeedSave]
        private string Poluchatel
        {
            get { return Cut(ShipmentInfo.FirstOrDefault()?.Consignee?.OrganizationName, 1500); }
        }

        [NeedSave]
        private string Nakladnaya_obshaya
        {
            get { return Cut(ObshNaklabnaya, 255); }
        }

        #region Графы основного листа

        /// <summary>Графа A.</summary>
        public string Ga { get; set; }

        public string DTEG { get; set; }

        /// <summary>Особенность декларирования.</summary>
        public string Osobenost { get; set; }

        /// <summary>Предшествующий документ.</summary>
        public string DocPredshest { get; set; }

        /// <summary>Таможенная процедура.</summary>
        public string Procedure { get; set; }

        /// <summary>Общая (групповая) накладная.</summary>
        public string ObshNaklabnaya { get; set; }

        /// <summary>Число листов.</summary>
        public int TotalPageNumber { get; set; }

        #endregion

        /// <summary>Документ чужого пользователя: сохраняется только как новый (SaveAs).</summary>
        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        [XmlIgnore]
        public string HeaderName
        {
            get
            {
                if (DocTypeID == DocTypeTemplate)
                    return "Шаблон экспресс-ДТ";
                return string.IsNullOrEmpty(NumID) ? "Экспресс-ДТ (новая)" : "Экспресс-ДТ № " + NumID;
            }
        }

        /// <summary>
        /// Новый документ вошедшего пользователя: одна отправка с одним товаром.
        /// </summary>
        public void LoadDefaults()
        {
            UserID = AppData.UserID;
            CreateDate = DateTime.Now;
            if (ShipmentInfo.Count == 0)
            {
                ShipmentInfo shipment = new ShipmentInfo(this);
                shipment.Goods.Add(new ExpresDTGoods(this));
                ShipmentInfo.Add(shipment);
            }
            fSavedXml = DocumentXml.Build(this);
        }

        /// <summary>Изменён ли документ с создания, загрузки из базы или сохранения в неё.</summary>
        public bool isNeedSave()
        {
            return !string.Equals(DocumentXml.Build(this), fSavedXml);
        }

        /// <summary>
        /// Новый документ (ID пуст) получает ключ, дату создания, владельца и следующий номер.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
            }
            IsStored = Exists(ID);
            if (CreateDate == DateTime.MinValue)
                CreateDate = DateTime.Now;
            if (UserID == Guid.Empty)
                UserID = AppData.UserID;
            if (string.IsNullOrEmpty(NumID))
                NumID = NextNumID();
            XmlProperties = DocumentXml.Build(this);
            base.Save();
            fSavedXml = XmlProperties;
            AppData.LastDocumentsList.Record(this);
        }

        /// <summary>Сохраняет изменения как новый документ вошедшего пользователя.</summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            NumID = "";
            UserID = AppData.UserID;
            DocTypeID = DocTypeDocument;
            IsReadOnly = false;
            Save();
        }

        /// <summary>Читает документ (или шаблон) с ключом ID из базы; столбцы строки важнее XML.</summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select * from [ExpresDT] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("Экспресс-ДТ не найдена: " + ID);
                    string xml = reader["XmlProperties"] as string;
                    if (!string.IsNullOrEmpty(xml))
                        LoadXml(xml);
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            if (DocTypeID == 0)
                DocTypeID = DocTypeDocument;
            IsLoaded = true;
            fSavedXml = DocumentXml.Build(this);
        }

        /// <summary>Автосохранение и выгрузка: файл .xd3.</summary>
        public void SaveToFile(string fileName)
        {
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                DocumentXml.Build(this), FileDocumentType, DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 1, 2);
            Core.FileUtils.WriteXD3(fileName, text);
        }

        /// <summary>Читает файл .xd3 экспресс-ДТ; ключ, владелец и номер берутся из файла.</summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.GetAttribute("DocumentType") != FileDocumentType.ToString())
                throw new Exception("Выбранный файл не является файлом экспресс-ДТ!");
            LoadXml(root.InnerXml);
        }

        /// <summary>Берёт документ из элементов XML; отправки и товары снова принадлежат ему, экраны перепривязываются.</summary>
        private void LoadXml(string innerXml)
        {
            DocumentXml.Load(this, innerXml);
            foreach (ShipmentInfo shipment in ShipmentInfo)
            {
                shipment.MainObject = this;
                foreach (ExpresDTGoods goody in shipment.Goods)
                    goody.MainObject = this;
            }
            ResetBindingExpresDT?.Invoke(this, EventArgs.Empty);
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [ExpresDT] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static string NextNumID()
        {
            using (SqlCommand command = new SqlCommand("select isnull(max(cast(rtrim([NumID]) as bigint)), 0) + 1 from [ExpresDT] where rtrim([NumID]) not like '%[^0-9]%' and len([NumID]) between 1 and 12", MSSQLUtils.Connection))
            {
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        private static string Cut(string value, int length)
        {
            return value != null && value.Length > length ? value.Substring(0, length) : value;
        }
    }
}
