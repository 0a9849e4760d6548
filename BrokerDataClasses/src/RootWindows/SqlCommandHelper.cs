using System;
using System.Data;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Команда SQL, выполняемая в своём соединении без ограничения времени; Cancel прерывает её из другого потока.
    /// </summary>
    public class SqlCommandHelper
    {
        private readonly CommandType commandType;
        private readonly string commandText;
        private volatile SqlCommand current;

        public SqlCommandHelper(CommandType commandType, string commandText)
        {
            this.commandType = commandType;
            this.commandText = commandText;
        }

        /// <summary>
        /// Выполняет команду; результат - первое поле первой строки, default при его отсутствии или NULL.
        /// </summary>
        public T Execute<T>()
        {
            using (var connection = new SqlConnection(MSSQLUtils.ConnectionString))
            using (var command = new SqlCommand(commandText, connection) { CommandType = commandType, CommandTimeout = 0 })
            {
                connection.Open();
                current = command;
                try
                {
                    object result = command.ExecuteScalar();
                    if (result == null || result is DBNull)
                        return default;
                    return (T)Convert.ChangeType(result, typeof(T));
                }
                finally
                {
                    current = null;
                }
            }
        }

        public void Cancel()
        {
            current?.Cancel();
        }
    }
}
