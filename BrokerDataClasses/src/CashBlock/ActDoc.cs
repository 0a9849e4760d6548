using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Акт выполненных работ (оказанных услуг) кассового блока. Строка таблицы [ActDoc] хранит
    /// ключ, владельца, номер, итоги и флаги; весь документ — в XMLProperties: элементы акта без
    /// корня (XmlSerializer), тот же XML, что файл .cb3 с корнем ActDoc.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ActDoc", IsHistoryTable = false)]
    public class ActDoc : SaveObject
    {
        /// <summary>
        /// Версия формата акта; у версии 1 не было строковых форм сторон.
        /// </summary>
        public const int CurrentVersion = 2;

        private static readonly XmlSerializer FileSerializer = new XmlSerializer(typeof(ActDoc));
        private static readonly XmlSerializer RootSerializer = new XmlSerializer(typeof(ActDoc), new XmlRootAttribute("Root"));

        private DateTime? fActDate;
        private DateTime? fDeliveryProcuracyDate;
        private DateTime? fConsignmentDate;

        [NeedSave]
        public Guid ID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public string NumID { get; set; }

        /// <summary>
        /// Дата акта; пустой редактор даёт DateTime.MinValue, это «не задана».
        /// </summary>
        [NeedSave]
        public DateTime? ActDate
        {
            get { return fActDate; }
            set { fActDate = NotMin(value); }
        }

        [NeedSave]
        public bool IsReport { get; set; }

        [NeedSave]
        public bool IsInvoice { get; set; }

        [NeedSave]
        [XmlIgnore]
        public string XMLProperties { get; set; }

        /// <summary>
        /// Столбцы списка актов: покупатель и итоги, пересчитываются при сохранении.
        /// </summary>
        [NeedSave]
        [XmlIgnore]
        public string Receiver { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public decimal NoNDSCost { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public decimal NDS { get; private set; }

        [NeedSave]
        [XmlIgnore]
        public decimal Price { get; private set; }

        public int VerObject { get; set; }

        public string PettyCashReceipt { get; set; }
        public string DeliveryContract_NUM { get; set; }
        public DateTime? DeliveryContract_DATE { get; set; }
        /// <summary>
        /// Форма оплаты по договору («Наличный расчет», «Безналичный расчет»).
        /// </summary>
        public string ContractPaymentType { get; set; }
        public string Destination { get; set; }
        public string DeliveryProcuracyNo { get; set; }
        public DateTime? DeliveryProcuracyDate
        {
            get { return fDeliveryProcuracyDate; }
            set { fDeliveryProcuracyDate = NotMin(value); }
        }
        public string DeliveryMethod { get; set; }
        public string ConsignmentNo { get; set; }
        public DateTime? ConsignmentDate
        {
            get { return fConsignmentDate; }
            set { fConsignmentDate = NotMin(value); }
        }
        public string DocumentNo { get; set; }
        public string PaymentPurpose { get; set; }
        /// <summary>
        /// Скидка в процентах.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// Курс условной единицы в тенге.
        /// </summary>
        public decimal CurrencyRate { get; set; }
        public DateTime? ActsDateDone { get; set; }
        public DateTime? SignedDateDone { get; set; }

        public ActOrganization Supplier { get; set; } = new ActOrganization();
        public ActOrganization Buyer { get; set; } = new ActOrganization();
        public ActOrganization Consignor { get; set; } = new ActOrganization();
        public ActOrganization Consignee { get; set; } = new ActOrganization();
        public ActReciever Reciever { get; set; } = new ActReciever();

        public BindingList<ActService> Services { get; } = new BindingList<ActService>();

        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        [XmlIgnore]
        public bool IsLoaded { get; set; } = true;

        [XmlIgnore]
        public bool IsDataLoading { get; set; }

        /// <summary>
        /// Акт ещё не сохранён в базе.
        /// </summary>
        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        /// <summary>
        /// Новый акт: сегодняшние даты, владелец — вошедший пользователь, курс 1 и одна пустая
        /// строка услуг.
        /// </summary>
        public void LoadDefaults()
        {
            VerObject = CurrentVersion;
            UserID = AppData.UserID;
            ActDate = DateTime.Today;
            ActsDateDone = DateTime.Today;
            SignedDateDone = DateTime.Today;
            CurrencyRate = 1;
            Services.Clear();
            Services.Add(new ActService(this));
        }

        public string GetNumID()
        {
            return NumID ?? string.Empty;
        }

        /// <summary>
        /// Новый акт (ID пуст) получает ключ, дату создания и следующий номер; итоги, столбцы
        /// списка и XMLProperties берутся из документа.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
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
            if (string.IsNullOrEmpty(NumID))
            {
                NumID = NextNumID();
            }
            VerObject = CurrentVersion;
            Recalc();
            XMLProperties = ToXmlProperties();
            base.Save();
        }

        /// <summary>
        /// Сохраняет изменения как новый акт вошедшего пользователя.
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            UserID = AppData.UserID;
            IsReadOnly = false;
            Save();
        }

        /// <summary>
        /// Читает акт с ключом ID из базы.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select * from [ActDoc] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Акт не найден: " + ID);
                    }
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            Guid id = ID;
            Guid userId = UserID;
            if (!string.IsNullOrEmpty(XMLProperties))
            {
                CopyFrom(FromXmlProperties(XMLProperties));
            }
            // The row's key and owner win over what the stored XML says.
            ID = id;
            UserID = userId;
        }

        public static void DeleteAct(Guid id)
        {
            using (SqlCommand command = new SqlCommand("delete from [ActDoc] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Файл .cb3: XML акта с корнем ActDoc.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            Recalc();
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                FileSerializer.Serialize(writer, this);
            }
        }

        public void LoadFromFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
            {
                CopyFrom((ActDoc)FileSerializer.Deserialize(reader));
            }
        }

        /// <summary>
        /// Пишет .cb3 из сохранённого XMLProperties (несохранённый акт — из текущих данных).
        /// Имя без папки при inTempFolder кладётся во временную папку. Возвращает путь файла.
        /// </summary>
        public Task<string> SaveToFileFromXmlProperties(string fileName, bool inTempFolder)
        {
            string xml = XMLProperties;
            return Task.Run(() =>
            {
                string path = inTempFolder && !Path.IsPathRooted(fileName) ? Path.Combine(Path.GetTempPath(), fileName) : fileName;
                if (string.IsNullOrEmpty(xml))
                {
                    SaveToFile(path);
                }
                else
                {
                    File.WriteAllText(path, "<ActDoc>" + xml + "</ActDoc>", Encoding.UTF8);
                }
                return path;
            });
        }

        /// <summary>
        /// Акт из XMLProperties, обёрнутого в Root (так его читает и выгрузка ЭСФ).
        /// </summary>
        public static ActDoc FromRootXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                ActDoc act = (ActDoc)RootSerializer.Deserialize(reader);
                act.LinkServices();
                return act;
            }
        }

        /// <summary>
        /// Печатные формы акта — шаблоны программы (AppData.Report), в имени которых есть
        /// «Счет фактура», «Акт выполненных работ», «Приходно кассовый ордер» или «Счет». Переменные
        /// шаблона называются как поля акта («NumID», «ActDate», «Supplier.OrganizationName»,
        /// «Total»…); строки услуг — «Service1.Name», «Service1.Total» и т. д. Номера и переменные
        /// настоящих шаблонов в первом коммите не заданы: это простая замена, дающая печать по ним.
        /// </summary>
        public RepoLibrary.PrintDocument Print()
        {
            Recalc();
            string[] forms = { "Счет фактура", "Акт выполненных работ", "Приходно кассовый ордер", "Счет" };
            RepoLibrary.PrintDocument document = new RepoLibrary.PrintDocument(AppData.Report, "Акт № " + GetNumID());
            foreach (RepoLibrary.PrintTemplate template in AppData.Report.Templates.Where(t => t.Name != null && forms.Any(f => t.Name.IndexOf(f) != -1)))
            {
                int index = document.AddTemplatePages(template);
                foreach (System.Collections.Generic.KeyValuePair<string, string> value in PrintValues())
                {
                    document.SetText(index, value.Key, value.Value);
                }
            }
            return document;
        }

        private System.Collections.Generic.Dictionary<string, string> PrintValues()
        {
            System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>
            {
                { "NumID", GetNumID() },
                { "ActDate", ActDate?.ToString("dd.MM.yyyy") ?? "" },
                { "PettyCashReceipt", PettyCashReceipt ?? "" },
                { "PaymentPurpose", PaymentPurpose ?? "" },
                { "DeliveryContract_NUM", DeliveryContract_NUM ?? "" },
                { "DeliveryContract_DATE", DeliveryContract_DATE?.ToString("dd.MM.yyyy") ?? "" },
                { "NoNDSCost", NoNDSCost.ToString("0.00") },
                { "NDS", NDS.ToString("0.00") },
                { "Total", Price.ToString("0.00") }
            };
            foreach ((string name, ActOrganization party) in new[] { ("Supplier", Supplier), ("Buyer", Buyer), ("Consignor", Consignor), ("Consignee", Consignee) })
            {
                values[name] = party.StringValue ?? "";
                values[name + ".OrganizationName"] = party.OrganizationName ?? "";
                values[name + ".BIN"] = party.BIN ?? "";
                values[name + ".Address"] = party.Address ?? "";
                values[name + ".TengeAccount"] = party.TengeAccount.StringValue ?? "";
            }
            ActService[] services = Services.Where(s => !s.IsEmpty).ToArray();
            for (int i = 0; i < services.Length; i++)
            {
                string prefix = "Service" + (i + 1) + ".";
                values[prefix + "Name"] = services[i].Name ?? "";
                values[prefix + "Unit"] = services[i].Unit ?? "";
                values[prefix + "Quantity"] = services[i].Quantity.ToString("0.##");
                values[prefix + "Cost"] = services[i].CostTenge.ToString("0.00");
                values[prefix + "Total"] = services[i].Total.ToString("0.00");
            }
            return values;
        }

        /// <summary>
        /// Итоги по услугам и строковые формы сторон.
        /// </summary>
        public void Recalc()
        {
            LinkServices();
            NoNDSCost = Services.Sum(s => s.SumWithoutNDS);
            NDS = Services.Sum(s => s.NDSSum);
            Price = Services.Sum(s => s.Total);
            Receiver = Buyer.OrganizationName;
            foreach (ActOrganization party in new[] { Supplier, Buyer, Consignor, Consignee })
            {
                party.ReCalcStringValue();
                party.TengeAccount.ReCalcStringValue();
                party.CurrencyAccount.ReCalcStringValue();
            }
        }

        /// <summary>
        /// Из справочников: запись классификатора (вид транспорта) даёт способ доставки, услуга прайс-листа добавляется
        /// строкой услуг; прочие записи акт не меняют.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprClassifierRec transport)
            {
                DeliveryMethod = transport.Name;
            }
            else if (source is sprServiceRec service)
            {
                ActService row = new ActService(this);
                row.Assign(service);
                Services.Add(row);
            }
            DoPropertyChanged(string.Empty);
        }

        private string ToXmlProperties()
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                FileSerializer.Serialize(writer, this);
            }
            // Each element carries the namespaces it uses (xsi:nil), so the fragment parses alone.
            return string.Concat(XElement.Parse(text.ToString()).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }

        private static ActDoc FromXmlProperties(string xml)
        {
            return FromRootXml("<Root>" + xml + "</Root>");
        }

        /// <summary>
        /// Takes every serialized property of the other act, the services re-owned by this one.
        /// </summary>
        private void CopyFrom(ActDoc other)
        {
            foreach (PropertyInfo property in typeof(ActDoc).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.SetValue(this, property.GetValue(other, null), null);
                }
            }
            Services.Clear();
            foreach (ActService service in other.Services)
            {
                Services.Add(service);
            }
            LinkServices();
        }

        private void LinkServices()
        {
            foreach (ActService service in Services)
            {
                service.MainObject = this;
            }
        }

        private static DateTime? NotMin(DateTime? value)
        {
            return value == DateTime.MinValue ? null : value;
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [ActDoc] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static string NextNumID()
        {
            using (SqlCommand command = new SqlCommand("select isnull(max(cast([NumID] as bigint)), 0) + 1 from [ActDoc] where [NumID] not like '%[^0-9]%' and len([NumID]) between 1 and 12", MSSQLUtils.Connection))
            {
                return Convert.ToString(command.ExecuteScalar());
            }
        }
    }
}
