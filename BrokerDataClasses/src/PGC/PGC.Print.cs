using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using RepoLibrary;
using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>Документ читается (события изменений не обрабатываются).</summary>
        [XmlIgnore]
        public bool IsDataLoading { get; set; }

        /// <summary>
        /// Товары к печати: товары расчёта с кодом ТН ВЭД или описанием.
        /// </summary>
        public List<PGCGoody> GetPrintGoodys()
        {
            return Goodys.Where(g => !string.IsNullOrEmpty(g.g33) || !string.IsNullOrEmpty(DocumentPrint.Text(g.g31))).ToList();
        }

        /// <summary>
        /// Печатная форма ПГЦ: лист шаблона 34 на каждый товар к печати (t1g4 — графа 31, t1g13 —
        /// графа 44, как в полях ввода товара).
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Расчет обеспечения уплаты таможенных платежей");
            foreach (PGCGoody goody in GetPrintGoodys())
            {
                DocumentPrint.AddSheet(document, DocumentPrint.PGCTemplateID, new[]
                {
                    DocumentPrint.Value("t1g4", goody.g31),
                    DocumentPrint.Value("t1g13", goody.g44)
                });
            }
            return document;
        }

        /// <summary>
        /// Читает документ с ключом ID из таблицы PGC: заголовок и содержимое (XmlProperties).
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select [UserID], [CreateDate], [Comment], [XmlProperties] from [PGC] where [ID] = @ID", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@ID", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("Расчет обеспечения не найден: " + ID);
                    Guid id = ID;
                    string xml = reader["XmlProperties"] as string;
                    if (!string.IsNullOrEmpty(xml))
                    {
                        DocumentXml.Load(this, xml);
                        GTD.LinkLoadedGoodys(this, Goodys.Concat(ListGoodys), TableCosts);
                    }
                    ID = id;
                    if (reader["UserID"] != DBNull.Value) UserID = (Guid)reader["UserID"];
                    if (reader["CreateDate"] != DBNull.Value) CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    Comment = reader["Comment"] as string;
                    XmlProperties = xml;
                }
            }
            IsLoaded = true;
        }

        /// <summary>
        /// Графа B по графе 47: сумма по ДТ (SumDT) каждой строки с кодом вида платежа, который есть в
        /// графе 47 товаров, — сумма платежей с этим кодом (как DoCalcGB ДТ).
        /// </summary>
        public void CalcResultListGb()
        {
            Dictionary<string, decimal> totals = Goodys.Where(g => g.g47 != null)
                .SelectMany(g => g.g47.List)
                .Where(i => !string.IsNullOrEmpty(i.PaymentModeCode))
                .GroupBy(i => i.PaymentModeCode)
                .ToDictionary(p => p.Key, p => p.Sum(i => i.PaymentAmount));
            foreach (GBItem item in gB.List)
            {
                decimal sum;
                if (item.PaymentModeCode != null && totals.TryGetValue(item.PaymentModeCode, out sum))
                    item.SumDT = sum;
            }
            gB.ReCalcStringValue();
        }
    }
}
