/*
 * An ICommand that runs a given action and ignores the command parameter; CanExecute is true when
 * there is no predicate, otherwise it returns the predicate's result.
 */
using System;
using System.Windows.Input;

namespace UsersMGR.Helper
{
    public class BaseCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public BaseCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
