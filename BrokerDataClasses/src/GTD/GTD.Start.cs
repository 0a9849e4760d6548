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
        /// Читает номер и состояние ДТ с ключом ID из таблицы GTD; ДТ, которой нет в базе, остается как есть.
        /// </summary>
        public void Load()
        {
            using (SqlCommand command = new SqlCommand("select [NumID], [Num], [Status] from [GTD] where [ID] = @ID", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@ID", ID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return;
                    NumID = reader["NumID"] as string;
                    Num = reader["Num"] as string;
                    Status = reader["Status"] is int status ? status : 0;
                }
            }
            IsLoaded = true;
        }
    }
}
