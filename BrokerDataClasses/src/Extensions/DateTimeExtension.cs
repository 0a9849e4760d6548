using System;

namespace BrokerDataClasses.Extensions
{
    /// <summary>
    /// Проверки дат по периодам действия.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Дата лежит в периоде [begin, end]: обе границы включены, если не сказано иное; перепутанные
        /// границы упорядочиваются; end = null — период без конца; DateTime.MinValue концом не бывает.
        /// </summary>
        public static bool IsBetween(this DateTime date, DateTime begin, DateTime? end, bool includeBeginDate = true, bool includeEndDate = true)
        {
            if (end == DateTime.MinValue)
                throw new ArgumentOutOfRangeException(nameof(end), "DateTime.MinValue не может быть концом периода");
            if (end.HasValue && begin > end.Value)
            {
                DateTime tmp = begin;
                begin = end.Value;
                end = tmp;
            }
            bool afterBegin = includeBeginDate ? date >= begin : date > begin;
            if (!end.HasValue)
                return afterBegin;
            bool beforeEnd = includeEndDate ? date <= end.Value : date < end.Value;
            return afterBegin && beforeEnd;
        }
    }
}
