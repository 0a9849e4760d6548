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

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Заявление до выпуска как документ окна StatementDTWindow. Строка таблицы [StatementDT] хранит
    /// ключ, автора, вид (0 — документ), признак корзины и столбцы списка (StatementDTDataShow);
    /// всё заявление — в XmlProperties: его элементы без корня (XmlSerializer). Файл .xd3 — те же
    /// элементы в корне Root с заголовком DocumentType/Date/Version/FileType.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "StatementDT", IsHistoryTable = false)]
    public partial class StatementDT
    {
        private static XmlSerializer fRootSerializer;

        private string fSavedXml;

        /// <summary>Номер заявления, процедура, отправитель, получатель: столбцы списка.</summary>
        [NeedSave]
        public string Num { get; set; }

        [NeedSave]
        public string Proc { get; set; }

        [NeedSave]
        public string Sender { get; set; }

        [NeedSave]
        public string Receiver { get; set; }

        [NeedSave]
        [XmlIgnore]
        public int CountGoods { get; set; }

        /// <summary>Вид: 0 — заявление (список показывает только их).</summary>
        [NeedSave]
        public int DocTypeID { get; set; }

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        /// <summary>Части заявления, каждую правит своя страница окна.</summary>
        public DeclInfo DeclInfo { get; set; } = new DeclInfo();

        public DocInfo DocInfo { get; set; } = new DocInfo();

        public FillerInfo FillerInfo { get; set; } = new FillerInfo();

        public PaymentObligations PaymentObligations { get; set; } = new PaymentObligations();

        public PrevDoc PrevDoc { get; set; } = new PrevDoc();

        public StatementDT()
        {
            LinkParts();
        }

        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        [XmlIgnore]
        public string HeaderName
        {
            get { return string.IsNullOrEmpty(Num) ? "Заявление (новое)" : "Заявление № " + Num; }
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
            get { return fRootSerializer ?? (fRootSerializer = new XmlSerializer(typeof(StatementDT), IgnoreOwnerLinks(), new Type[0], new XmlRootAttribute("Root"), null)); }
        }

        /// <summary>
        /// Изменено ли заявление с создания, загрузки или сохранения.
        /// </summary>
        public bool isNeedSave()
        {
            return !string.Equals(BuildXmlProperties(), fSavedXml ?? "");
        }

        /// <summary>
        /// Запоминает текущее состояние как сохранённое (новое заявление не спрашивает о сохранении).
        /// </summary>
        public void AcceptChanges()
        {
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Новое заявление (ID пуст) получает ключ, автора и дату; столбцы списка берутся из документа.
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
            CountGoods = Goodys.Count;
            XmlProperties = BuildXmlProperties();
            base.Save();
            fSavedXml = XmlProperties;
        }

        /// <summary>
        /// Читает заявление с ключом id из базы.
        /// </summary>
        public void Load(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select * from [StatementDT] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Заявление не найдено: " + id);
                    }
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            if (!string.IsNullOrEmpty(XmlProperties))
            {
                Guid userId = UserID;
                DateTime created = CreateDate;
                CopyFrom(FromRootXml("<Root>" + XmlProperties + "</Root>"));
                // The row's key, author and date win over what the stored XML says.
                ID = id;
                UserID = userId;
                CreateDate = created;
            }
            fSavedXml = BuildXmlProperties();
        }

        public void SaveToFile(string fileName)
        {
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                BuildXmlProperties(), (int)DocumentType.StatementDT, DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 1, 2);
            File.WriteAllText(fileName, text, Encoding.UTF8);
        }

        /// <summary>
        /// Читает файл .xd3 заявления; файл другого документа отвергается.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.GetAttribute("DocumentType") != ((int)DocumentType.StatementDT).ToString())
            {
                throw new Exception("Выбранный файл не является файлом заявления до выпуска!");
            }
            CopyFrom(FromRootXml(root.OuterXml));
        }

        /// <summary>
        /// В корзину: заявление помечается удалённым и уходит из последних документов.
        /// </summary>
        public static void DeleteToTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.ToTrash, "StatementDT", id);
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [StatementDT] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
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

        private static StatementDT FromRootXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (StatementDT)RootSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Takes every serialized property of the other statement; its parts are owned by this one.
        /// </summary>
        private void CopyFrom(StatementDT other)
        {
            foreach (PropertyInfo property in typeof(StatementDT).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.SetValue(this, property.GetValue(other, null), null);
                }
            }
            LinkParts();
        }

        private void LinkParts()
        {
            foreach (SaveObject part in new SaveObject[] { DeclInfo, DocInfo, FillerInfo, PaymentObligations, PrevDoc }.Concat(Goodys).Where(p => p != null))
            {
                part.MainObject = this;
            }
        }
    }
}
