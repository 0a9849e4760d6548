// Plain stand-in of the absent customs-payment engine: the version of the box-47 lines its new mechanism wrote to a goods item.
namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Версия строк гр.47, записанных товару новым механизмом пересчёта.
    /// </summary>
    public static class G47LinesVersion
    {
        /// <summary>
        /// Сколько раз новый механизм записал строки гр.47 товара. Заглушка строк не пишет: 0.
        /// </summary>
        public static int Written(GTDGoody goody)
        {
            return 0;
        }
    }
}
