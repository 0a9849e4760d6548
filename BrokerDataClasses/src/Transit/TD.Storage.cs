/*
 * Stores the transit declaration or template as one [GTD] row and as a standalone file, both built
 * from the same XML fragment. BuildXmlProperties serializes the whole document through one cached
 * root serializer and strips the root; Save writes that fragment with the row's list columns,
 * while Load and LoadFromFile parse it back through FromRootXml and copy it into this instance
 * with CopyFrom. fSavedXml keeps the fragment as of the last save or load, and isNeedSave compares
 * fresh output against it. MakeNew clears the key, number and date so the next Save inserts a new
 * row.
 */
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

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// ТД как документ программы Transit (022): строка таблицы [GTD] (DocTypeID 1 - декларация,
    /// 1001 - шаблон) хранит ключ, владельца, номер, решение, особенность перемещения и столбцы
    /// списка; весь документ - в XmlProperties: элементы документа без корня (XmlSerializer).
    /// Файл .xt3 - те же элементы в корне Root с DocumentType "5", как его выгружает список.
    /// </summary>
    public partial class TD
    {
        /// <summary>
        /// Built once and reused, because an XmlSerializer created with attribute overrides
        /// generates its serialization code anew on every construction.
        /// </summary>
        private static XmlSerializer rootSerializer;
        /// <summary>
        /// Fragment at the last save or load; while it is null, isNeedSave reports true because the
        /// built fragment is never null.
        /// </summary>
        private string fSavedXml;
        /// <summary>
        /// Backing fields for the properties whose setters raise DoPropertyChanged.
        /// </summary>
        private string fMovementFeature;
        private string fComment;
        private string fMPP_station;
        private bool fAutocalc;

        /// <summary>
        /// The type also splits numbering: NextNumID counts declarations and templates separately.
        /// </summary>
        public const int DocTypeTD = 1;
        public const int DocTypeTemplate = 1001;

        /// <summary>Товары заменены: формы заново привязывают товар.</summary>
        public event EventHandler ResetGoodyBindings;

        /// <summary>Перед сменой даты расчёта; обработчик может отменить смену.</summary>
        public event EventHandler<DateCalculateChangingEventArgs> DateCalculateChanging;

        /// <summary>
        /// this() first creates every box owned by this document; only then is the owner set.
        /// </summary>
        public TD(SaveObject aMainObject) : this()
        {
            MainObject = aMainObject;
        }

        /// <summary>
        /// Row key in [GTD]; Guid.Empty means not yet saved, and Save then generates one.
        /// </summary>
        public Guid ID { get; set; }

        public Guid UserID { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Null or empty until Save takes the next numeric number for the DocTypeID.
        /// </summary>
        public string NumID { get; set; }

        public string Comment
        {
            get { return fComment; }
            set { fComment = value; DoPropertyChanged(nameof(Comment)); }
        }

        [XmlIgnore]
        public string CreateDateStr
        {
            // Empty for a document never saved; the invariant culture keeps the dd.MM.yyyy HH:mm
            // layout independent of the user's locale.
            get { return CreateDate == DateTime.MinValue ? "" : CreateDate.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture); }
        }

        /// <summary>Станция МПП (свойства ТД).</summary>
        public string MPP_station
        {
            get { return fMPP_station; }
            set { fMPP_station = value; DoPropertyChanged(nameof(MPP_station)); }
        }

        /// <summary>Диспетчер, подкод, станции назначения и отправления, ПД (свойства ТД).</summary>
        public string Dispatcher { get; set; }

        public string SubCode { get; set; }

        public string StNaz { get; set; }

        public string StOtpr { get; set; }

        public string PD { get; set; }

        /// <summary>Графа 15: страна отправления; графа 17: страна назначения.</summary>
        public CodeInfo g15 { get; set; } = new CodeInfo();

        public CodeInfo g17 { get; set; } = new CodeInfo();

        /// <summary>Графа 22: валюта и общая стоимость.</summary>
        public Money g22 { get; set; } = new Money();

        /// <summary>Пункт пропуска на границе.</summary>
        public BorderCustoms PBBorderCustoms { get; set; } = new BorderCustoms();

        /// <summary>Предполагаемые дата и время прибытия.</summary>
        public DateTime DateExpectedArrival { get; set; }

        public DateTime? TimeExpectedArrival { get; set; }

        /// <summary>Автопостроение граф 5 и 13.</summary>
        public bool Autocalc
        {
            get { return fAutocalc; }
            set { fAutocalc = value; DoPropertyChanged(nameof(Autocalc)); }
        }

        /// <summary>Графа 3: номер листа (основной - 1) и число листов: основной с первым товаром
        /// и добавочные по три товара.</summary>
        [XmlIgnore]
        public int DocumentNum
        {
            // Fixed at 1, the main sheet.
            get { return 1; }
        }

        [XmlIgnore]
        public int DocumentCount
        {
            // The main sheet holds the first good and each further sheet three: 1 good gives 1+2/3
            // = 1, 2 give 1+3/3 = 2, 4 give 1+5/3 = 2, 5 give 1+6/3 = 3; no goods counts like one.
            get { return 1 + (Math.Max(Goodys.Count, 1) + 1) / 3; }
        }

        /// <summary>Графа 5: число товаров.</summary>
        [XmlIgnore]
        public int GoodyCount
        {
            get { return Goodys.Count; }
        }

        /// <summary>Графа 4 (две части), графа 6, графа 19, графа C.</summary>
        public string g4_1 { get; set; }

        public string g4_2 { get; set; }

        public string g6 { get; set; }

        public string g19 { get; set; }

        public string gC { get; set; }

        /// <summary>Признак ПТД.</summary>
        public bool PTDSign { get; set; }

        /// <summary>Книжка МДП: номер, дата выдачи, номер страницы, держатель.</summary>
        public string MDP_NUM { get; set; }

        public DateTime? MDP_date { get; set; }

        public string MDP_numPage { get; set; }

        public string MDP_owner { get; set; }

        /// <summary>1 - декларация, 1001 - шаблон.</summary>
        [XmlIgnore]
        public int DocTypeID { get; set; } = DocTypeTD;

        /// <summary>Особенность перемещения (графа 1(3)): "ТТ", "МПО", "МДП" или код справочника 69.</summary>
        public string MovementFeature
        {
            get { return fMovementFeature; }
            set { fMovementFeature = value; DoPropertyChanged(nameof(MovementFeature)); }
        }

        /// <summary>Сообщает формам об изменении вычисляемого свойства документа (DocumentCount, GoodyCount).</summary>
        public new void DoPropertyChanged(string propertyName)
        {
            base.DoPropertyChanged(propertyName);
        }

        /// <summary>Перевозка по книжке МДП.</summary>
        public bool IsMDP()
        {
            // Exact, case-sensitive match; every other feature code, and null, gives false.
            return MovementFeature == "МДП";
        }

        [XmlIgnore]
        public string HeaderName
        {
            // A template without a number reads "Шаблон ТД (новая)"; a declaration numbered 15
            // reads "ТД № 15".
            get { return (DocTypeID == DocTypeTemplate ? "Шаблон ТД" : "ТД") + (string.IsNullOrEmpty(NumID) ? " (новая)" : " № " + NumID); }
        }

        /// <summary>Изменён ли документ с создания, загрузки или сохранения.</summary>
        public bool isNeedSave()
        {
            // Any serialized property counts as a change; XmlIgnore properties such as DocTypeID
            // and IsDataLoading do not.
            return !string.Equals(BuildXmlProperties(), fSavedXml);
        }

        /// <summary>Запоминает текущее состояние как сохранённое (новый документ).</summary>
        public void SetSaved()
        {
            // Lets a freshly created, untouched document report no changes.
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Новый документ (ID пуст) получает ключ, дату создания, владельца и следующий номер.
        /// </summary>
        public override void Save()
        {
            // Decided before a key is generated: an empty key, or a key with no row (as after
            // LoadFromFile), leads to an insert.
            bool isNew = ID == Guid.Empty || !Exists(ID);
            if (ID == Guid.Empty)
                ID = Guid.NewGuid();
            // Each default fills only an empty value, so an existing row gets its own values
            // written back.
            if (CreateDate == DateTime.MinValue)
                CreateDate = DateTime.Now;
            if (UserID == Guid.Empty)
                UserID = AppData.UserID;
            if (string.IsNullOrEmpty(NumID))
                NumID = NextNumID(DocTypeID);
            // Built after the key, owner, date and number are set, because these are serialized
            // too and the stored fragment must contain them.
            string xml = BuildXmlProperties();
            string sql = isNew
                ? "insert into [GTD] ([ID], [DocTypeID], [NumID], [UserID], [CreateDate], [Comment], [CountGoody], [Resolution], [MovementFeature], [XmlProperties], [IsDeleted]) " +
                  "values (@id, @type, @num, @user, @created, @comment, @count, @resolution, @feature, @xml, 0)"
                : "update [GTD] set [DocTypeID] = @type, [NumID] = @num, [UserID] = @user, [CreateDate] = @created, [Comment] = @comment, [CountGoody] = @count, " +
                  "[Resolution] = @resolution, [MovementFeature] = @feature, [XmlProperties] = @xml where [ID] = @id";
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                command.Parameters.AddWithValue("@type", DocTypeID);
                command.Parameters.AddWithValue("@num", NumID);
                command.Parameters.AddWithValue("@user", UserID);
                command.Parameters.AddWithValue("@created", CreateDate);
                // AddWithValue with a null value leaves the parameter unsupplied, so nulls are
                // sent as DBNull.
                command.Parameters.AddWithValue("@comment", (object)Comment ?? DBNull.Value);
                // Feeds the CountGoody list column from the current goods.
                command.Parameters.AddWithValue("@count", Goodys.Count);
                command.Parameters.AddWithValue("@resolution", Resolution);
                command.Parameters.AddWithValue("@feature", (object)MovementFeature ?? DBNull.Value);
                command.Parameters.AddWithValue("@xml", xml);
                command.ExecuteNonQuery();
            }
            // Snapshot equals what was written, so isNeedSave is false right after a save.
            fSavedXml = xml;
            AppData.LastDocumentsList.Record(this);
        }

        /// <summary>Читает документ (или шаблон) с ключом ID из [GTD].</summary>
        public void Load()
        {
            string xml;
            using (SqlCommand command = new SqlCommand("select [DocTypeID], [NumID], [UserID], [CreateDate], [XmlProperties] from [GTD] where [ID] = @id", MSSQLUtils.Connection))
            {
                // ID must be set before the call; a missing row throws below.
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("Транзитная декларация не найдена: " + ID);
                    // Kept because CopyFrom overwrites ID with the value stored in the XML.
                    Guid id = ID;
                    xml = reader["XmlProperties"] as string;
                    // An empty XmlProperties leaves the current property values untouched.
                    if (!string.IsNullOrEmpty(xml))
                        CopyFrom(FromRootXml("<Root>" + xml + "</Root>"));
                    // The row's key, kind, owner and number win over what the stored XML says.
                    ID = id;
                    DocTypeID = Convert.ToInt32(reader["DocTypeID"]);
                    NumID = reader["NumID"] as string;
                    if (reader["UserID"] != DBNull.Value) UserID = (Guid)reader["UserID"];
                    if (reader["CreateDate"] != DBNull.Value) CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                }
            }
            IsLoaded = true;
            // Taken after the row's values are applied, so the document starts unmodified.
            fSavedXml = BuildXmlProperties();
        }

        /// <summary>
        /// Делает из загруженного документа новый документ вошедшего пользователя (копия, создание
        /// по шаблону).
        /// </summary>
        public void MakeNew()
        {
            // Empty key and null number make the next Save insert a row with a fresh key and
            // number; the minimum date is replaced by the current time.
            ID = Guid.Empty;
            NumID = null;
            CreateDate = DateTime.MinValue;
            UserID = AppData.UserID;
            // Forced to declaration, so a document made from a template is a declaration; contents
            // and boxes stay as loaded.
            DocTypeID = DocTypeTD;
        }

        public void SaveToFile(string fileName, FileType fileType)
        {
            // Wraps the same fragment stored in XmlProperties in a Root element with DocumentType
            // "5", today's date and fixed Version and FileType attributes.
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                BuildXmlProperties(), "5", DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), "1", "2");
            // Encoding.UTF8 writes a byte order mark, and the text has no XML declaration.
            File.WriteAllText(fileName, text, Encoding.UTF8);
        }

        /// <summary>Читает файл .xt3; ключ, владелец и номер берутся из файла.</summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // No external resources such as DTDs are resolved while parsing.
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            // Accepts only what SaveToFile writes; a wrong or missing DocumentType throws.
            if (root == null || root.GetAttribute("DocumentType") != "5")
                throw new Exception("Выбранный файл не является файлом транзитной декларации!");
            // The whole Root element goes to the serializer, which ignores the extra Root
            // attributes; DocTypeID is XmlIgnore and keeps this instance's value.
            CopyFrom(FromRootXml(root.OuterXml));
        }

        private static bool Exists(Guid id)
        {
            // Counts rows with the key; Save uses this to choose between insert and update.
            using (SqlCommand command = new SqlCommand("select count(*) from [GTD] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static string NextNumID(int docTypeId)
        {
            // Takes the largest all-digit number of the same type, up to 12 characters and with
            // trailing spaces trimmed, plus one: numbers "7", "12 " and "A5" give 13; no numeric
            // number gives 1.
            using (SqlCommand command = new SqlCommand("select isnull(max(cast(rtrim([NumID]) as bigint)), 0) + 1 from [GTD] where [DocTypeID] = @type and rtrim([NumID]) not like '%[^0-9]%' and len([NumID]) between 1 and 12", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@type", docTypeId);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        private static XmlSerializer RootSerializer
        {
            // Root name "Root" matches both the file's root and the wrapper used by Load; no extra
            // types and no default namespace.
            get { return rootSerializer ?? (rootSerializer = new XmlSerializer(typeof(TD), IgnoreOwnerLinks(), new Type[0], new XmlRootAttribute("Root"), null)); }
        }

        /// <summary>
        /// Links to an owner typed object (ITN.ParentObject of the participants) lead back to the
        /// document; the file keeps none of them.
        /// </summary>
        private static XmlAttributeOverrides IgnoreOwnerLinks()
        {
            // Walks property types breadth-first from TD, marking object-typed properties as
            // ignored so owner back-links are not written.
            var overrides = new XmlAttributeOverrides();
            var seen = new System.Collections.Generic.HashSet<Type>();
            var queue = new System.Collections.Generic.Queue<Type>();
            queue.Enqueue(typeof(TD));
            while (queue.Count > 0)
            {
                Type type = queue.Dequeue();
                // && binds tighter than ||: a type is skipped if already visited or if it comes
                // from neither this assembly nor SaveObject's.
                if (!seen.Add(type) || type.Assembly != typeof(TD).Assembly && type.Assembly != typeof(SaveObject).Assembly)
                    continue;
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Properties that already carry XmlIgnore are left alone; the seen set keeps
                    // each type from being processed twice, so each property is added at most
                    // once, which Add requires.
                    if (property.PropertyType == typeof(object) && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                        overrides.Add(type, property.Name, new XmlAttributes { XmlIgnore = true });
                    queue.Enqueue(property.PropertyType);
                    // Generic arguments are queued so element types of lists such as
                    // BindingList<T> are reached.
                    foreach (Type argument in property.PropertyType.GetGenericArguments())
                        queue.Enqueue(argument);
                }
                // DeclaredOnly lists only a type's own properties, so base classes are queued to
                // cover inherited ones.
                if (type.BaseType != null)
                    queue.Enqueue(type.BaseType);
            }
            return overrides;
        }

        /// <summary>Элементы документа без корня: содержимое XmlProperties и файла .xt3.</summary>
        private string BuildXmlProperties()
        {
            StringBuilder text = new StringBuilder();
            // No declaration, so the output parses directly as a single element.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                RootSerializer.Serialize(writer, this);
            }
            // Serializes under Root, then concatenates the root's child nodes unformatted; the
            // result has no root and no whitespace between elements.
            return string.Concat(XElement.Parse(text.ToString()).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }

        private static TD FromRootXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                // Returns a separate TD whose constructor wired its boxes to itself, which
                // CopyFrom then corrects.
                return (TD)RootSerializer.Deserialize(reader);
            }
        }

        /// <summary>Берёт все сериализуемые свойства другого документа; графы снова принадлежат этому.</summary>
        private void CopyFrom(TD other)
        {
            foreach (PropertyInfo property in typeof(TD).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only public, settable, non-indexed properties without XmlIgnore are copied;
                // CanWrite alone would also pass private setters.
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0
                    && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    object value = property.GetValue(other, null);
                    // Boxes owned by the parsed instance are re-pointed to this document; other
                    // values are taken as they are.
                    if (value is SaveObject box && ReferenceEquals(box.MainObject, other))
                        box.MainObject = this;
                    property.SetValue(this, value, null);
                }
            }
            // Every good is re-owned as well, whatever owner it had in the parsed instance.
            foreach (TDGoody goody in Goodys)
                goody.MainObject = this;
        }
    }
}
