using System;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Дополнительное условие блокировки функции (BlockFunctionsService.CanExecuteFunction): функция заблокирована,
    /// когда условие истинно.
    /// </summary>
    public class LambdaCondition
    {
        private readonly Func<bool> fIsBlocked;

        public LambdaCondition(Func<bool> isBlocked)
        {
            fIsBlocked = isBlocked;
        }

        public bool IsBlocked()
        {
            return fIsBlocked();
        }
    }
}
