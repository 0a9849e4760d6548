using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// ДТС-2 в таблице DTS (как ДТС-1: владелец - ДТ, метод, автор, дата, содержимое в XmlProperties).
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
    }
}
