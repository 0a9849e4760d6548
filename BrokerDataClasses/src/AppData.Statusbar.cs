using System.Windows;
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Строка состояния: пользователь, сервер и база.
        /// </summary>
        public static string UserInfoForStatusbar
        {
            get
            {
                string server = MSSQLUtils.Connection == null ? "" : MSSQLUtils.Connection.DataSource + " / " + MSSQLUtils.Connection.Database;
                return string.Format("Пользователь: {0}   Сервер: {1}", UserName, server);
            }
        }

        /// <summary>
        /// Окно, поверх которого открываются окна выбора из справочников.
        /// </summary>
        public static void SetDictionariesOwner(Window owner)
        {
            BaseDictSettings.Owner = owner;
        }
    }
}
