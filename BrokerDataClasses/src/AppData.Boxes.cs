using System.Windows.Input;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Курсор ожидания над всеми окнами программы на время долгой операции.
        /// </summary>
        public static void SetWaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Возвращает обычный курсор.
        /// </summary>
        public static void SetDefaultCursor()
        {
            Mouse.OverrideCursor = null;
        }
    }
}
