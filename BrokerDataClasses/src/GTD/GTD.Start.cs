using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Номер и состояние ДТ из ее строки в таблице GTD (стартовая страница, окно номера ДТ).
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Регистрационный номер ДТ (графа A).
        /// </summary>
        public string Num { get; set; }

        /// <summary>
        /// Состояние документа в базе (2 — «В реестре»).
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Читает ДТ с ключом ID из таблицы GTD: ее содержимое (XmlProperties), затем номер, состояние и автора из
        /// колонок строки; ДТ, которой нет в базе, остается как есть.
        /// </summary>
        public void Load()
        {
            string numID, num, xml;
            int status;
            object userID;
            using (SqlCommand command = new SqlCommand("select [NumID], [Num], [Status], [UserID], [XmlProperties] from [GTD] where [ID] = @ID", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@ID", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return;
                    numID = reader["NumID"] as string;
                    num = reader["Num"] as string;
                    status = reader["Status"] is int value ? value : 0;
                    userID = reader["UserID"];
                    xml = reader["XmlProperties"] as string;
                }
            }
            System.Guid id = ID;
            if (!string.IsNullOrEmpty(xml))
                LoadXmlProperties(xml);
            ID = id;
            NumID = numID;
            Num = num;
            Status = status;
            UserID = userID is System.Guid user ? user : System.Guid.Empty;
            IsStored = true;
            IsLoaded = true;
        }

        /// <summary>
        /// Заполняет ДТ из её XmlProperties (так её читает Load); товары, их графы и таблица расходов
        /// принадлежат ей, как после чтения файла.
        /// </summary>
        public void LoadXmlProperties(string xml)
        {
            DocumentXml.Load(this, xml);
            LinkLoadedGoodys();
        }
    }
}
