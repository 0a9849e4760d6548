using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Книжка МДП. Строка таблицы [MDP] хранит ключ, владельца, номер, вид (3 — документ, 1000 —
    /// шаблон), признак корзины и столбцы списка документов; весь документ — в XmlProperties:
    /// элементы документа без корня (XmlSerializer). Файл .xd3 — те же элементы в корне Root с
    /// заголовком DocumentType/Date/Version/FileType, как его выгружает список документов.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "MDP", IsHistoryTable = false)]
    public partial class MDP : SaveObject
    {
        private static readonly XmlSerializer RootSerializer = new XmlSerializer(typeof(MDP), IgnoreOwnerLinks(), new Type[0], new XmlRootAttribute("Root"), null);

        /// <summary>
        /// The participants' ITN.ParentObject leads back to the participant; the document keeps no
        /// such link.
        /// </summary>
        private static XmlAttributeOverrides IgnoreOwnerLinks()
        {
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(ITN), nameof(ITN.ParentObject), new XmlAttributes { XmlIgnore = true });
            return overrides;
        }

        private string fNumID;
        private string fComment;
        private string fSavedXml;

        /// <summary>
        /// Вид документа: 3 — книжка МДП, 1000 — шаблон.
        /// </summary>
        [XmlIgnore]
        public int fDocTypeID = 3;

        /// <summary>
        /// Новый документ: одна товарная партия с одним товаром.
        /// </summary>
        public MDP()
        {
            ShipmentInfo.Add(new ShipmentInfo(this));
            fSavedXml = BuildXmlProperties();
        }

        [NeedSave]
        public Guid ID { get; set; }

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        [NeedSave]
        public string NumID
        {
            get { return fNumID; }
            set
            {
                fNumID = value?.Trim();
                DoPropertyChanged(nameof(NumID));
                DoPropertyChanged(nameof(HeaderName));
            }
        }

        [NeedSave]
        public string Comment
        {
            get { return fComment; }
            set { fComment = value; DoPropertyChanged(nameof(Comment)); }
        }

        [NeedSave]
        public int DocTypeID
        {
            get { return fDocTypeID; }
            set { fDocTypeID = value; }
        }

        /// <summary>
        /// Номер и серия книжки МДП, перевозчик, страны отправления и назначения: столбцы списка.
        /// </summary>
        [NeedSave]
        public string TIRID { get; set; }

        [NeedSave]
        public string TIRSeries { get; set; }

        [NeedSave]
        public string CarrierName { get; set; }

        [NeedSave]
        public string DispatchCountryName { get; set; }

        [NeedSave]
        public string DestinationCountryName { get; set; }

        /// <summary>
        /// Итоги для списка: грузовые места всех партий и число товаров; считаются при сохранении.
        /// </summary>
        [NeedSave]
        [XmlIgnore]
        public int TotalPackages { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public int GoodsQuantity { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public bool IsDeleted { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public DateTime? DeleteDate { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        [XmlIgnore]
        public BindingList<ShipmentInfo> ShipmentInfo { get; } = new BindingList<ShipmentInfo>();

        /// <summary>
        /// Партии для XmlSerializer (элементы ShipmentInfo): заменяет список партий целиком.
        /// </summary>
        [XmlElement("ShipmentInfo")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ShipmentInfo[] ShipmentInfoItems
        {
            get { return ShipmentInfo.ToArray(); }
            set
            {
                ShipmentInfo.Clear();
                foreach (ShipmentInfo shipment in value ?? new ShipmentInfo[0])
                {
                    ShipmentInfo.Add(shipment);
                }
                LinkShipments();
            }
        }

        /// <summary>
        /// Документ чужого пользователя: сохраняется только как новый (SaveAs).
        /// </summary>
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
            get { return string.IsNullOrEmpty(NumID) ? "МДП (новая)" : "МДП № " + NumID; }
        }

        [XmlIgnore]
        public string CreateDateStr
        {
            get { return CreateDate == DateTime.MinValue ? "" : CreateDate.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Изменён ли документ с создания, загрузки из базы или сохранения в неё.
        /// </summary>
        public bool isNeedSave()
        {
            return !string.Equals(BuildXmlProperties(), fSavedXml);
        }

        /// <summary>
        /// Новый документ (ID пуст) получает ключ, дату создания и следующий номер; итоги для
        /// списка и XmlProperties берутся из документа.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
                IsStored = false;
            }
            else
            {
                // The key may have been changed since the last save (a template is saved from
                // the open document under a new key), so the row is looked up by the current one.
                IsStored = Exists(ID);
            }
            if (CreateDate == DateTime.MinValue)
            {
                CreateDate = DateTime.Now;
            }
            if (UserID == Guid.Empty)
            {
                UserID = AppData.UserID;
            }
            if (string.IsNullOrEmpty(NumID))
            {
                NumID = NextNumID();
            }
            TotalPackages = (int)ShipmentInfo.Sum(s => s.TotalPlacesQuantity);
            GoodsQuantity = ShipmentInfo.Sum(s => s.Goods.Count);
            XmlProperties = BuildXmlProperties();
            base.Save();
            fSavedXml = XmlProperties;
            AppData.LastDocumentsList.Record(this);
        }

        /// <summary>
        /// Сохраняет изменения как новый документ вошедшего пользователя.
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            NumID = "";
            UserID = AppData.UserID;
            IsReadOnly = false;
            Save();
        }

        /// <summary>
        /// Читает документ с ключом ID из базы.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select * from [MDP] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Книжка МДП не найдена: " + ID);
                    }
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            if (!string.IsNullOrEmpty(XmlProperties))
            {
                Guid id = ID;
                Guid userId = UserID;
                string numId = NumID;
                int docTypeId = DocTypeID;
                CopyFrom(FromRootXml("<Root>" + XmlProperties + "</Root>"));
                // The row's key, owner, number and kind win over what the stored XML says.
                ID = id;
                UserID = userId;
                NumID = numId;
                DocTypeID = docTypeId;
            }
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Автосохранение (AutoSaver): файл .xd3.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            SaveToFile(fileName, FileType.MDP);
        }

        public void SaveToFile(string fileName, FileType fileType)
        {
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                BuildXmlProperties(), (int)DocumentType.MDP, DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 1, 2);
            File.WriteAllText(fileName, text, Encoding.UTF8);
        }

        /// <summary>
        /// Читает файл .xd3 книжки МДП; ключ, владелец и номер берутся из файла.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.GetAttribute("DocumentType") != ((int)DocumentType.MDP).ToString())
            {
                throw new Exception("Выбранный файл не является файлом книжки МДП!");
            }
            CopyFrom(FromRootXml(root.OuterXml));
        }

        /// <summary>
        /// В корзину: документ помечается удалённым (с датой) и уходит из последних документов.
        /// </summary>
        public static void DeleteMDPToTrash(Guid id)
        {
            Execute("update [MDP] set [IsDeleted] = 1, [DeleteDate] = @date where [ID] = @id; delete from [LastDocuments] where [ID] = @id", id, DateTime.Now.Date);
        }

        /// <summary>
        /// Из корзины: снимает пометку удаления.
        /// </summary>
        public static void RecoveryMDPFromTrash(Guid id)
        {
            Execute("update [MDP] set [IsDeleted] = 0, [DeleteDate] = null where [ID] = @id", id, null);
        }

        /// <summary>
        /// Удаляет документ (шаблон) из базы насовсем.
        /// </summary>
        public static void DeleteMDPFromDB(Guid id)
        {
            Execute("delete from [MDP] where [ID] = @id; delete from [LastDocuments] where [ID] = @id", id, null);
        }

        private static void Execute(string sql, Guid id, DateTime? date)
        {
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                if (date.HasValue)
                {
                    command.Parameters.AddWithValue("@date", date.Value);
                }
                command.ExecuteNonQuery();
            }
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [MDP] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static string NextNumID()
        {
            using (SqlCommand command = new SqlCommand("select isnull(max(cast(rtrim([NumID]) as bigint)), 0) + 1 from [MDP] where rtrim([NumID]) not like '%[^0-9]%' and len([NumID]) between 1 and 12", MSSQLUtils.Connection))
            {
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Элементы документа без корня: содержимое XmlProperties и файла .xd3.
        /// </summary>
        private string BuildXmlProperties()
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                RootSerializer.Serialize(writer, this);
            }
            return string.Concat(XElement.Parse(text.ToString()).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }

        private static MDP FromRootXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (MDP)RootSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Takes every serialized property of the other document, the shipments re-owned by this one.
        /// </summary>
        private void CopyFrom(MDP other)
        {
            foreach (PropertyInfo property in typeof(MDP).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.SetValue(this, property.GetValue(other, null), null);
                }
            }
        }

        private void LinkShipments()
        {
            foreach (ShipmentInfo shipment in ShipmentInfo)
            {
                shipment.MainObject = this;
                foreach (MDPGoods goods in shipment.Goods)
                {
                    goods.MainObject = this;
                }
            }
            // The pages bound to the old shipments and goods bind again.
            ResetBindingMDP?.Invoke(this, EventArgs.Empty);
        }
    }
}
