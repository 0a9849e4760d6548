using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Декларация на транспортные средства. Строка таблицы [TDTransport] хранит ключ, владельца,
    /// поля списка документов и признак корзины; весь документ — в XmlProperties: элемент
    /// TDTransportMain (XmlSerializer, без XML-заголовка). Файл .xd3 — тот же элемент внутри
    /// заголовка Root (DocumentType, Date, Version, FileType).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "TDTransport", IsHistoryTable = false)]
    public partial class TDTransportMain : SaveObject
    {
        /// <summary>
        /// Версия формата документа; документы версии ниже 2 преобразуются при загрузке.
        /// </summary>
        public const int CurrentVersion = 2;

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(TDTransportMain), IgnoreOwnerLinks());

        /// <summary>
        /// The participants' ITN.ParentObject leads back to the participant (the carrier); the
        /// document keeps no such link.
        /// </summary>
        private static XmlAttributeOverrides IgnoreOwnerLinks()
        {
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(ITN), nameof(ITN.ParentObject), new XmlAttributes { XmlIgnore = true });
            return overrides;
        }

        private RegNumber fRegNumber;
        private Signer fSigner;
        private string fSavedXml;

        public TDTransportMain()
        {
            loadedVersion = CurrentVersion;
            RegNumber = new RegNumber();
            Signer = new Signer();
        }

        public TDTransportMain(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        [NeedSave]
        [XmlIgnore]
        public Guid ID { get; set; }

        [NeedSave]
        [XmlIgnore]
        public DateTime CreateDate { get; set; }

        [NeedSave]
        [XmlIgnore]
        public Guid UserID { get; set; }

        /// <summary>
        /// Документ в корзине (список документов показывает только IsDeleted = 0).
        /// </summary>
        [NeedSave]
        [XmlIgnore]
        public bool IsDeleted { get; set; }

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        [NeedSave]
        public bool IsImport { get; set; }

        /// <summary>
        /// Регистрационный номер декларации.
        /// </summary>
        public RegNumber RegNumber
        {
            get { return fRegNumber; }
            set { fRegNumber = Attach(fRegNumber, value ?? new RegNumber()); }
        }

        /// <summary>
        /// Подписавший декларацию; его дата — дата номера.
        /// </summary>
        public Signer Signer
        {
            get { return fSigner; }
            set { fSigner = Attach(fSigner, value ?? new Signer()); }
        }

        /// <summary>
        /// Столбцы номера в таблице (для списка документов) — части RegNumber и дата Signer.
        /// </summary>
        [NeedSave]
        [XmlIgnore]
        public string CustomsCode
        {
            get { return RegNumber.CustomsCode; }
            set { RegNumber.CustomsCode = value; }
        }

        [NeedSave]
        [XmlIgnore]
        public DateTime? Date
        {
            get { return Signer.IssueDate; }
            set { Signer.IssueDate = value; }
        }

        [NeedSave]
        [XmlIgnore]
        public string RegTransportModeCode
        {
            get { return RegNumber.RegTransportModeCode; }
            set { RegNumber.RegTransportModeCode = value; }
        }

        [NeedSave]
        [XmlIgnore]
        public string GTDNumber
        {
            get { return RegNumber.GTDNumber; }
            set { RegNumber.GTDNumber = value; }
        }

        /// <summary>
        /// Декларант (графа 4), столбец «Декларант» списка документов.
        /// </summary>
        [NeedSave]
        public string G4FullName { get; set; }

        [NeedSave]
        public string Comment { get; set; }

        /// <summary>
        /// Версия формата, с которой документ записан.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Версия формата загруженного документа (у нового — текущая).
        /// </summary>
        [XmlIgnore]
        public int loadedVersion { get; private set; }

        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Декларация ещё не сохранена в базе.
        /// </summary>
        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        [XmlIgnore]
        public string CreateDateStr
        {
            get { return CreateDate == DateTime.MinValue ? string.Empty : CreateDate.ToString("dd.MM.yyyy HH:mm"); }
        }

        /// <summary>
        /// Номер в виде списка документов: «10702020/050321/31 0001234».
        /// </summary>
        public string GetNumID()
        {
            return string.Format("{0}/{1}/{2} {3}", CustomsCode, Date.HasValue ? Date.Value.ToString("ddMMyy") : "", RegTransportModeCode, GTDNumber);
        }

        /// <summary>
        /// Заголовок вкладки документа.
        /// </summary>
        [XmlIgnore]
        public string HeaderName
        {
            get { return IsNew ? "Новая декларация на ТС" : "Декларация на ТС " + GetNumID(); }
        }

        /// <summary>
        /// Делает part частью декларации: изменения номера и даты меняют заголовок.
        /// </summary>
        private T Attach<T>(T old, T part) where T : SaveObject
        {
            if (old != null)
            {
                old.PropertyChanged -= Part_PropertyChanged;
            }
            part.MainObject = this;
            part.PropertyChanged += Part_PropertyChanged;
            DoPropertyChanged(nameof(HeaderName));
            return part;
        }

        private void Part_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DoPropertyChanged(nameof(HeaderName));
        }

        /// <summary>
        /// Есть ли несохранённые изменения: новый документ или данные отличаются от загруженных или
        /// сохранённых последними.
        /// </summary>
        public bool isNeedSave()
        {
            return IsNew || ToXmlProperties() != fSavedXml;
        }

        /// <summary>
        /// Новая декларация (ID пуст) получает ключ, дату создания и владельца — вошедшего
        /// пользователя.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
                if (UserID == Guid.Empty)
                {
                    UserID = AppData.UserID;
                }
                IsStored = false;
            }
            else if (!IsStored)
            {
                IsStored = Exists(ID);
            }
            if (CreateDate == DateTime.MinValue)
            {
                CreateDate = DateTime.Now;
            }
            Version = CurrentVersion;
            XmlProperties = ToXmlProperties();
            base.Save();
            fSavedXml = XmlProperties;
            DoPropertyChanged(nameof(HeaderName));
            AppData.LastDocumentsList.Record(this);
        }

        /// <summary>
        /// Сохраняет данные как новую декларацию вошедшего пользователя.
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            UserID = AppData.UserID;
            IsReadOnly = false;
            Save();
        }

        /// <summary>
        /// Читает декларацию с ключом ID из базы.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select * from [TDTransport] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Декларация на транспортные средства не найдена: " + ID);
                    }
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            if (!string.IsNullOrEmpty(XmlProperties))
            {
                using (StringReader reader = new StringReader(XmlProperties))
                {
                    CopyFrom((TDTransportMain)Serializer.Deserialize(reader));
                }
            }
            else
            {
                loadedVersion = CurrentVersion;
            }
            fSavedXml = ToXmlProperties();
            IsLoaded = true;
        }

        /// <summary>
        /// Файл .xd3: заголовок Root с элементом TDTransportMain внутри.
        /// </summary>
        public void SaveToFile(string fileName, FileType type)
        {
            Version = CurrentVersion;
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                ToXmlProperties(), (int)DocumentType.TDTransport, DateTime.Today.ToString("dd.MM.yyyy", Core.FormatInfo.DateTimeFormat), 1, (int)type);
            Core.FileUtils.WriteXD3(fileName, text);
        }

        /// <summary>
        /// Читает данные декларации из файла, записанного SaveToFile; ключ и владелец не меняются.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "Root" || !root.HasAttribute("DocumentType"))
            {
                throw new Exception("У открываемого файла не найден заголовок");
            }
            XmlNode node = root.SelectSingleNode("TDTransportMain");
            if (Convert.ToInt32(root.GetAttribute("DocumentType")) != (int)DocumentType.TDTransport || node == null)
            {
                throw new Exception("Открываемый файл не является файлом декларации на транспортные средства");
            }
            using (XmlNodeReader reader = new XmlNodeReader(node))
            {
                CopyFrom((TDTransportMain)Serializer.Deserialize(reader));
            }
            fSavedXml = null;
            IsLoaded = true;
        }

        /// <summary>
        /// Перемещает декларацию в корзину.
        /// </summary>
        public static void DeleteTDTransprot(Guid id)
        {
            using (SqlCommand command = new SqlCommand("update [TDTransport] set [IsDeleted] = 1, [DeleteDate] = @date where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@date", DateTime.Now);
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }

        public static void Delete(List<Guid> idList)
        {
            foreach (Guid id in idList)
            {
                DeleteTDTransprot(id);
            }
        }

        /// <summary>
        /// Возвращает декларацию из корзины.
        /// </summary>
        public static void RecoveryTDTransportFromTrash(Guid id)
        {
            using (SqlCommand command = new SqlCommand("update [TDTransport] set [IsDeleted] = 0, [DeleteDate] = null where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Удаляет декларацию из базы насовсем.
        /// </summary>
        public static void DeleteTDTransportFromDB(Guid id)
        {
            using (SqlCommand command = new SqlCommand("delete from [TDTransport] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [TDTransport] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private string ToXmlProperties()
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                Serializer.Serialize(writer, this, namespaces);
            }
            return text.ToString();
        }

        /// <summary>
        /// Берёт данные документа (сериализуемые свойства) у прочитанной копии.
        /// </summary>
        private void CopyFrom(TDTransportMain source)
        {
            foreach (PropertyInfo property in typeof(TDTransportMain).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanWrite && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), true) && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(source, null), null);
                }
            }
            loadedVersion = source.Version;
        }
    }
}
