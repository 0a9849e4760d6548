using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Заявление в окне заявлений: строка таблицы [StatementDocs] хранит ключ, владельца, вид
    /// (DocType: 0 - документ, 1 - шаблон) и столбцы списка; всё заявление - в XmlProperties
    /// (элемент StatementDoc, как в файле .st3).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "StatementDocs", IsHistoryTable = false)]
    public partial class StatementDoc
    {
        /// <summary>Версия формата заявления; у заявлений старше 2 курсы валют при открытии перечитываются.</summary>
        public const int CurrentVerObject = 2;

        private string fSavedXml;
        private int fDocType;
        private bool fIsReadOnly;

        public StatementDoc()
        {
        }

        public StatementDoc(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Вид записи: 0 (DocState.Design) - заявление, 1 (DocState.Template) - шаблон.</summary>
        [NeedSave]
        [XmlIgnore]
        public int DocType
        {
            get { return fDocType; }
            set { fDocType = value; DoPropertyChanged(nameof(DocType)); DoPropertyChanged(nameof(HeaderName)); }
        }

        /// <summary>Версия формата, с которой заявление сохранено.</summary>
        public int VerObject { get; set; }

        /// <summary>Шапка печатной формы (над наименованием документа).</summary>
        public string DocumentResolution { get; set; }

        /// <summary>Курсы валют заявления на его дату (графа 9 считается по ним).</summary>
        public CurrencyList CurrencyList { get; set; } = new CurrencyList();

        /// <summary>Документ читается: правки не считаются правками пользователя.</summary>
        [XmlIgnore]
        public bool IsDataLoading { get; set; }

        /// <summary>Заявление чужого пользователя: сохраняется только как новое (SaveAs).</summary>
        [XmlIgnore]
        public bool IsReadOnly
        {
            get { return fIsReadOnly; }
            set { fIsReadOnly = value; DoPropertyChanged(nameof(IsReadOnly)); }
        }

        /// <summary>Заявление ещё не записано в базу.</summary>
        [XmlIgnore]
        public bool IsNew
        {
            get { return ID == Guid.Empty || !IsStored; }
        }

        /// <summary>Заголовок вкладки: вид документа и номер.</summary>
        [XmlIgnore]
        public string HeaderName
        {
            get
            {
                bool goodsList = DocumentType == (int)StatementDocType.ТОВАРЫ;
                string name = goodsList ? "Перечень товаров" : "Заявление";
                if (DocType == (int)DocState.Template)
                    return "Шаблон: " + name;
                string number = GetNumID();
                if (string.IsNullOrEmpty(number))
                    return name + (goodsList ? " (новый)" : " (новое)");
                return name + " № " + number;
            }
        }

        #region Столбцы списка заявлений

        [NeedSave]
        [XmlIgnore]
        public string XmlProperties { get; set; }

        [NeedSave]
        private DateTime StatementDate
        {
            get { return Date == DateTime.MinValue ? DateTime.Today : Date; }
        }

        [NeedSave]
        private string Number
        {
            get { return Cut(GetNumID(), 20); }
        }

        /// <summary>Таможенная процедура (графа 2).</summary>
        [NeedSave]
        public string Proc
        {
            get { return Cut(G2, 200); }
        }

        [NeedSave]
        private string Sender
        {
            get { return Cut(G3, 1500); }
        }

        [NeedSave]
        private string Receiver
        {
            get { return Cut(G4, 1500); }
        }

        [NeedSave]
        private decimal TotalCustomsCost
        {
            get { return G9; }
        }

        [NeedSave]
        private int CountGoods
        {
            get { return G8.Count; }
        }

        #endregion

        /// <summary>
        /// Номер заявления: код таможни, дата (ддММгг) и номер через "/"; пусто, пока код и номер не заданы.
        /// </summary>
        public string GetNumID()
        {
            if (string.IsNullOrEmpty(Number1) && string.IsNullOrEmpty(Number2))
                return string.Empty;
            return string.Format("{0}/{1}/{2}", Number1, Date == DateTime.MinValue ? "" : Date.ToString("ddMMyy"), Number2);
        }

        /// <summary>
        /// Новое заявление: сегодняшняя дата, владелец - вошедший пользователь, наименование по виду.
        /// </summary>
        public void LoadDefaults()
        {
            IsDataLoading = true;
            Date = DateTime.Today;
            CreateDate = DateTime.Now;
            UserID = AppData.UserID;
            VerObject = CurrentVerObject;
            DocumentName = DocumentType == (int)StatementDocType.ТОВАРЫ ? "ПЕРЕЧЕНЬ ТОВАРОВ" : "ЗАЯВЛЕНИЕ";
            fSavedXml = ToXml();
        }

        /// <summary>Изменено ли заявление с создания, загрузки из базы или сохранения в неё.</summary>
        public bool isNeedSave()
        {
            return !string.Equals(ToXml(), fSavedXml);
        }

        /// <summary>Буквенные коды валют заявления: валюта итога и валюты товаров, без повторов.</summary>
        public List<string> CreateCurrenyCodesList()
        {
            return new[] { CurrencyCode }.Concat(G8.Select(g => g.CurrencyCode))
                .Where(c => !string.IsNullOrWhiteSpace(c)).Distinct().ToList();
        }

        /// <summary>Перечитывает курсы валют заявления на его дату.</summary>
        public void ReloadCurrency()
        {
            CurrencyList.Reload(CreateCurrenyCodesList(), Date);
            DoPropertyChanged(nameof(CurrencyList));
        }

        /// <summary>
        /// Графа 9 (при автосчёте): стоимость товаров в тенге по курсам заявления, до 2 знаков.
        /// Товар в валюте, курса которой нет в списке, в сумму не входит.
        /// </summary>
        public void CalcG9()
        {
            if (!AutocalcG9)
                return;
            decimal sum = 0;
            foreach (StatementGoody goody in G8)
            {
                if (goody.Cost == 0 || string.IsNullOrEmpty(goody.CurrencyCode))
                    continue;
                if (goody.CurrencyCode == CurrencyList.NationalCurrency)
                {
                    sum += goody.Cost;
                    continue;
                }
                CurrencyInfo rate = CurrencyList.List.FirstOrDefault(i => i.Code == goody.CurrencyCode);
                if (rate != null)
                    sum += goody.Cost * rate.RateForEd;
            }
            G9 = Math.Round(sum, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Новое заявление (ID пуст) получает ключ и дату создания; столбцы списка и XmlProperties
        /// берутся из заявления.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
            }
            // The key may have been changed since the last save (a template is saved from the
            // open document under a new key), so the row is looked up by the current one.
            IsStored = Exists(ID);
            if (UserID == Guid.Empty)
                UserID = AppData.UserID;
            VerObject = CurrentVerObject;
            XmlProperties = ToXml();
            base.Save();
            fSavedXml = XmlProperties;
            AppData.LastDocumentsList.Record(this);
        }

        /// <summary>Сохраняет изменения как новое заявление вошедшего пользователя.</summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            UserID = AppData.UserID;
            IsReadOnly = false;
            Save();
        }

        /// <summary>Читает заявление с ключом ID из базы; столбцы строки важнее того, что в XML.</summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select * from [StatementDocs] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("Заявление не найдено: " + ID);
                    string xml = reader["XmlProperties"] as string;
                    if (!string.IsNullOrEmpty(xml))
                        CopyFrom(FromXml(xml));
                    Load(reader, GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList());
                }
            }
            IsLoaded = true;
            fSavedXml = ToXml();
        }

        private static bool Exists(Guid id)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [StatementDocs] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static string Cut(string value, int length)
        {
            return value != null && value.Length > length ? value.Substring(0, length) : value;
        }
    }
}
