using System.Collections.Generic;

namespace BrokerDataClasses.FLK_2
{
    /// <summary>
    /// Проверка ФЛК второй версии: окно FLKWindow2 показывает её результат.
    /// </summary>
    public abstract class FLKBase
    {
        public List<FLKResult> Result { get; } = new List<FLKResult>();
    }
}
