using System;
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

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// ДТ для экспресс-грузов как документ окна Broker.ExpresDT.MainWindow. Строка таблицы [ExpresDT]
    /// хранит ключ, автора, номер, вид (3 — документ, 1000 — шаблон), признак корзины и столбцы
    /// списка (ExpresDTInfo); весь документ — в XmlProperties: его элементы без корня
    /// (XmlSerializer). Файл .xd3 — те же элементы в корне Root с заголовком DocumentType/Date/Version/FileType.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ExpresDT", IsHistoryTable = false)]
    public partial class ExpresDT
    {
        private static XmlSerializer fRootSerializer;

        private string fNumID;
        private string fComment;
        private string fSavedXml;

        public ExpresDT()
        {
            LinkParts();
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

        /// <summary>Вид: 3 — ДТ для экспресс-грузов, 1000 — шаблон.</summary>
        [NeedSave]
        public int DocTypeID { get; set; } = 3;

        /// <summary>Отправитель, получатель и общая накладная: столбцы списка.</summary>
        [NeedSave]
        public string SenderName { get; set; }

        [NeedSave]
        public string Poluchatel { get; set; }

        [NeedSave]
        public string Nakladnaya_obshaya { get; set; }

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        [XmlIgnore]
        public string HeaderName
        {
            get { return (DocTypeID == 1000 ? "Шаблон" : "ДТЭГ") + (string.IsNullOrEmpty(NumID) ? " (новая)" : " № " + NumID); }
        }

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

        private static XmlSerializer RootSerializer
        {
            get { return fRootSerializer ?? (fRootSerializer = new XmlSerializer(typeof(ExpresDT), IgnoreOwnerLinks(), new Type[0], new XmlRootAttribute("Root"), null)); }
        }

        public bool isNeedSave()
        {
            return !string.Equals(BuildXmlProperties(), fSavedXml ?? "");
        }

        public void AcceptChanges()
        {
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Новый документ (ID пуст) получает ключ, дату, автора и следующий номер.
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
                IsStored = Exists(ID);
            }
            if (UserID == Guid.Empty)
            {
                UserID = AppData.UserID;
            }
            if (string.IsNullOrEmpty(NumID))
            {
                NumID = NextNumID();
            }
            SenderName = Declarant?.OrgName;
            XmlProperties = BuildXmlProperties();
            base.Save();
            fSavedXml = XmlProperties;
        }

        /// <summary>
        /// Читает документ (шаблон) с ключом id из базы.
        /// </summary>
        public void Load(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select * from [ExpresDT] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("ДТ для экспресс-грузов не найдена: " + id);
                    }
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            if (!string.IsNullOrEmpty(XmlProperties))
            {
                Guid userId = UserID;
                string numId = NumID;
                int docTypeId = DocTypeID;
                CopyFrom(FromRootXml("<Root>" + XmlProperties + "</Root>"));
                // The row's key, author, number and kind win over what the stored XML says.
                ID = id;
                UserID = userId;
                NumID = numId;
                DocTypeID = docTypeId;
            }
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Делает из загруженного документа (шаблона) новый документ вошедшего пользователя.
        /// </summary>
        public void MakeNew()
        {
            ID = Guid.Empty;
            NumID = "";
            DocTypeID = 3;
            UserID = AppData.UserID;
            CreateDate = DateTime.Now;
            IsStored = false;
        }

        public void SaveToFile(string fileName)
        {
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                BuildXmlProperties(), (int)DocumentType.ExpresDT, DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 1, 2);
            File.WriteAllText(fileName, text, Encoding.UTF8);
        }

        /// <summary>
        /// Читает файл .xd3 ДТ для экспресс-грузов; файл другого документа отвергается.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.GetAttribute("DocumentType") != ((int)DocumentType.ExpresDT).ToString())
            {
                throw new Exception("Выбранный файл не является файлом ДТ для экспресс-грузов!");
            }
            CopyFrom(FromRootXml(root.OuterXml));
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

        private string BuildXmlProperties()
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                RootSerializer.Serialize(writer, this);
            }
            return string.Concat(XElement.Parse(text.ToString()).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }

        private static ExpresDT FromRootXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (ExpresDT)RootSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Takes every serialized property of the other document; its parts are owned by this one
        /// and the pages bind again.
        /// </summary>
        private void CopyFrom(ExpresDT other)
        {
            foreach (PropertyInfo property in typeof(ExpresDT).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.SetValue(this, property.GetValue(other, null), null);
                }
            }
            LinkParts();
            ResetBindingExpresDT?.Invoke(this, EventArgs.Empty);
        }

        private void LinkParts()
        {
            foreach (SaveObject part in new SaveObject[] { Declarant, Carrier, G54 }.Where(p => p != null))
            {
                part.MainObject = this;
            }
            foreach (ShipmentInfo shipment in ShipmentInfo)
            {
                shipment.MainObject = this;
                foreach (SaveObject goods in shipment.Goods)
                {
                    goods.MainObject = this;
                }
            }
        }
    }
}
