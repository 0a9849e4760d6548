using System;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Дата, на которую берутся справочники для части документа.
        /// Заглушка: правило выбора даты документа в первом коммите отсутствует, поэтому
        /// справочники берутся на сегодняшнюю дату (и для части без документа, и для null).
        /// </summary>
        public static DateTime GetDocumentDate(SaveObject obj)
        {
            return DateTime.Today;
        }
    }
}
