using System.Collections.Generic;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Итог загрузки электронной копии ДТ: ошибки чтения (копия загружена без этих значений).
    /// </summary>
    public class ImportElCopyResult
    {
        public List<ImportError> Errors { get; } = new List<ImportError>();
    }
}
