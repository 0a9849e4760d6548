using System.Linq;
using BrokerDataClasses.Service.Dialogs;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Блокировка функций программы (создание и сохранение декларации, выгрузка электронной копии...) по лицензии:
    /// без действующего ключа (AppData.ActiveKey) или по истечении лицензии функции недоступны; вызывающий может
    /// добавить свои условия блокировки.
    /// </summary>
    public class BlockFunctionsService
    {
        public static BlockFunctionsService Instance { get; } = new BlockFunctionsService();

        /// <summary>
        /// Можно ли выполнить функцию; иначе reason — причина для пользователя.
        /// </summary>
        public bool CanExecuteFunction(string function, out string reason, params LambdaCondition[] conditions)
        {
            if (AppData.ActiveKey == null)
            {
                reason = "Нет действующего ключа программы. Функция недоступна.";
                return false;
            }
            if (AppData.ActiveKey.IsLicenseStop)
            {
                reason = "Срок действия лицензии истек. Функция недоступна.";
                return false;
            }
            if (conditions != null && conditions.Any(c => c != null && c.IsBlocked()))
            {
                reason = "Сохранение документа заблокировано.";
                return false;
            }
            reason = null;
            return true;
        }

        /// <summary>
        /// Можно ли выполнить функцию; если нет и showMessage — сообщает причину пользователю.
        /// </summary>
        public static bool CheckAccessLogic(string function, bool showMessage, object owner)
        {
            if (Instance.CanExecuteFunction(function, out string reason))
                return true;
            if (showMessage)
                Bootstrap.Container.Resolve<IDialogService>().ShowMessage(reason, "Внимание!", DialogButtons.Ok, DialogIcon.Warning);
            return false;
        }
    }
}
