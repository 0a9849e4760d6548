using System;
using System.Collections.Generic;
using System.Windows;
using BrokerDataClasses.Service.G47Recalc;

namespace BrokerDataClasses
{
    public static partial class UIService
    {
        /// <summary>
        /// Ответ на вопрос о массовом выборе антидемпинговой пошлины (текст вопроса).
        /// </summary>
        public static MassAntiDump MassAntiDumpDelegate { get; set; }

        /// <summary>
        /// Выбор ставок там, где новый механизм пересчёта гр.47 нашёл несколько подходящих.
        /// </summary>
        public static Func<IReadOnlyList<RateConflict>, RateResolution> RateConflictsDelegate { get; set; }
    }
}
