using System;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using RepoLibrary;
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// ДТС-2 в таблице DTS (как ДТС-1: владелец - ДТ, метод, автор, дата, содержимое в XmlProperties),
    /// её печать, место доставки до границы метода 6-1 и сверка с ДТ.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "DTS", IsHistoryTable = false)]
    public partial class DTSout_CUType
    {
        /// <summary>Форма ДТС (2 - ДТС-2).</summary>
        public int FormDTS { get; set; } = 2;

        /// <summary>Владелец ДТС: 1 - декларация на товары (OwnerID - её ID).</summary>
        [NeedSave]
        public int Owner { get; set; } = 1;

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        /// <summary>Номер декларации, к которой составлена ДТС.</summary>
        public string GTDDocumentID { get; set; }

        /// <summary>
        /// Метод столбца Method таблицы DTS: код метода, для метода 6 - с базовым методом (61 - метод 6
        /// на основе метода 1); метод «иной» - 0.
        /// </summary>
        [XmlIgnore]
        [NeedSave]
        public int Method
        {
            get
            {
                int method;
                return int.TryParse(TableCosts.MethodKey(this), out method) ? method : 0;
            }
        }

        /// <summary>
        /// Место доставки до границы (метод 6 на основе метода 1), общее для товаров.
        /// </summary>
        public string BorderPlace61 { get; set; }

        /// <summary>
        /// Место доставки до границы переносится в расчёт метода 1 каждого товара.
        /// </summary>
        public void ApplyBorderPlace61ToAllGoods()
        {
            foreach (GoodsCustomsCostType goods in DTSout_CUGoodsCustomsCost)
                goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderPlace = BorderPlace61;
        }

        /// <summary>
        /// ДТС-2 соответствует своей ДТ: товар ДТС на каждый товар ДТ (по номерам) и та же графа 45.
        /// Без ДТ сверять не с чем.
        /// </summary>
        public bool CheckActualDTS()
        {
            if (DT == null)
                return true;
            if (DTSout_CUGoodsCustomsCost.Count != DT.Goodys.Count)
                return false;
            foreach (GoodsCustomsCostType goods in DTSout_CUGoodsCustomsCost)
            {
                GTDGoody goody = DT.Goodys.FirstOrDefault(g => g.GoodyNum == goods.GTDGoodsNumber);
                if (goody == null || goody.g45 != goods.DT_G45)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Новая ДТС получает ключ, дату создания и автора; содержимое пишется в XmlProperties.
        /// </summary>
        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
                if (UserID == Guid.Empty)
                    UserID = AppData.UserID;
                IsStored = false;
            }
            XMLProperties = DocumentXml.Build(this);
            base.Save();
        }

        /// <summary>
        /// Читает ДТС с ключом ID из таблицы DTS: содержимое и заголовок.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select [OwnerID], [Owner], [UserID], [CreateDate], [XmlProperties] from [DTS] where [ID] = @ID", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@ID", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("ДТС не найдена: " + ID);
                    Guid id = ID;
                    GTD dt = DT;
                    string xml = reader["XmlProperties"] as string;
                    if (!string.IsNullOrEmpty(xml))
                        DocumentXml.Load(this, xml);
                    ID = id;
                    DT = dt;
                    if (reader["OwnerID"] != DBNull.Value) OwnerID = (Guid)reader["OwnerID"];
                    if (reader["Owner"] != DBNull.Value) Owner = Convert.ToInt32(reader["Owner"]);
                    if (reader["UserID"] != DBNull.Value) UserID = (Guid)reader["UserID"];
                    if (reader["CreateDate"] != DBNull.Value) CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    XMLProperties = xml;
                }
            }
            foreach (GoodsCustomsCostType goods in DTSout_CUGoodsCustomsCost)
                goods.MainObject = this;
            IsStored = true;
            IsLoaded = true;
        }

        /// <summary>
        /// Печатная форма ДТС-2 по листам программы с «ДТС-2» в имени: метод, базовый метод, графа 8 и
        /// заявленная таможенная стоимость товаров (итог в национальной валюте и в долларах США).
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Декларация таможенной стоимости (ДТС-2)");
            DocumentPrint.AddNamedSheets(document, "ДТС-2", new[]
            {
                DocumentPrint.Value("Method", CustomsCostMethodCode),
                DocumentPrint.Value("BaseMethod", BaseMethodCode),
                DocumentPrint.Value("G8", G8),
                DocumentPrint.Value("GTDDocumentID", GTDDocumentID),
                DocumentPrint.Value("NationalDeclaredCustomsCost", DTSout_CUGoodsCustomsCost.Sum(g => g.NationalDeclaredCustomsCost)),
                DocumentPrint.Value("DollarDeclaredCustomsCost", DTSout_CUGoodsCustomsCost.Sum(g => g.DollarDeclaredCustomsCost))
            });
            return document;
        }
    }
}
