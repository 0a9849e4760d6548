using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контекст пользователя (его ID после входа) и службы справочников над образом SQLite.
    /// </summary>
    public static partial class AppData
    {
        /// <summary>
        /// Пользователь, для которого открыт контекст; null - контекста нет.
        /// </summary>
        public static Guid? ContextUserId { get; private set; }

        public static void InitializeContext(Guid userId)
        {
            ContextUserId = userId;
        }

        public static void DestroyContext()
        {
            ContextUserId = null;
            CatalogsFacade = null;
        }

        /// <summary>
        /// Фасад справочников над образом CatalogsImageFullPath (remote - справочники не синхронизируются
        /// этой программой, образ только читается); без образа справочников фасада нет.
        /// </summary>
        public static void CreateCatServices(bool remote)
        {
            CatalogsFacade = string.IsNullOrEmpty(CatalogsImageFullPath) ? null : new CatalogsFacade(CatalogsImageFullPath);
        }
    }
}
