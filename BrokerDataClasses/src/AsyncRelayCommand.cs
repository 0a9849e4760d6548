/*
 * Wraps an asynchronous action as an ICommand for WPF bindings. While the action runs, CanExecute
 * returns false. CanExecuteChanged fires when the action starts and again when it ends, so bound
 * controls disable and then re-enable.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrokerDataClasses
{
    /// <summary>
    /// Команда с асинхронным действием; пока оно выполняется, команда недоступна.
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private bool _isRunning;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !_isRunning && (_canExecute == null || _canExecute());
        }

        public async void Execute(object parameter)
        {
            // Checking again here stops a second run that a control starts before it has
            // refreshed. The finally block clears _isRunning even when the action throws.
            if (!CanExecute(parameter))
            {
                return;
            }
            _isRunning = true;
            RaiseCanExecuteChanged();
            try
            {
                await _execute();
            }
            finally
            {
                _isRunning = false;
                RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
