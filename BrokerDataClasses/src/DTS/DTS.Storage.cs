using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// ДТС в таблице DTS: заголовок (владелец, метод, автор, дата) и содержимое документа (XmlProperties).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "DTS", IsHistoryTable = false)]
    public partial class DTS
    {
        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Номер декларации, к которой составлена ДТС.
        /// </summary>
        public string GTDDocumentID { get; set; }

        /// <summary>
        /// ДТС составлена с отметкой «Сд» окна создания ДТС.
        /// </summary>
        public bool Tss { get; set; }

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
            BuilXmlProperties();
            base.Save();
        }

        /// <summary>
        /// Читает ДТС с ключом ID из таблицы DTS: содержимое и заголовок.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select [OwnerID], [Owner], [UserID], [CreateDate], [Method], [XmlProperties] from [DTS] where [ID] = @ID", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@ID", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new Exception("ДТС не найдена: " + ID);
                    Guid id = ID;
                    string xml = reader["XmlProperties"] as string;
                    if (!string.IsNullOrEmpty(xml))
                        DocumentXml.Load(this, xml);
                    ID = id;
                    if (reader["OwnerID"] != DBNull.Value) OwnerID = (Guid)reader["OwnerID"];
                    if (reader["Owner"] != DBNull.Value) Owner = Convert.ToInt32(reader["Owner"]);
                    if (reader["UserID"] != DBNull.Value) UserID = (Guid)reader["UserID"];
                    if (reader["CreateDate"] != DBNull.Value) CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    if (reader["Method"] != DBNull.Value) Method = Convert.ToInt32(reader["Method"]);
                    XMLProperties = xml;
                }
            }
            IsStored = true;
            IsLoaded = true;
        }

        /// <summary>
        /// ДТС соответствует декларации gtd: у ДТС-1 столько же товаров, что и в ДТ, с теми же кодами
        /// ТН ВЭД, и дата расчёта та же (если задана). Другие формы сверяются своими средствами.
        /// </summary>
        public bool CheckActualDTS(GTD gtd)
        {
            DTS1 dts1 = this as DTS1;
            if (dts1 == null || gtd == null)
                return true;
            if (dts1.Goodys.Count != gtd.Goodys.Count)
                return false;
            for (int i = 0; i < gtd.Goodys.Count; i++)
            {
                if ((dts1.Goodys[i].TNVED ?? "") != (gtd.Goodys[i].g33 ?? ""))
                    return false;
            }
            return dts1.DateCalculate == default(DateTime) || dts1.DateCalculate.Date == gtd.DateCalculate.Date;
        }
    }
}
