using System;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Исключение расчёта в итоге сверки: тип, сообщение и стек.
    /// </summary>
    public class G47ShadowException
    {
        public string Type { get; set; }

        public string Message { get; set; }

        public string Stack { get; set; }

        public static G47ShadowException From(Exception ex)
        {
            return new G47ShadowException { Type = ex.GetType().FullName, Message = ex.Message, Stack = ex.StackTrace };
        }
    }
}
