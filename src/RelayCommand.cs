/*
 * ICommand that forwards Execute and CanExecute to delegates supplied at construction.
 */
using System;
using System.Windows.Input;

namespace TestConnectAI
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            // A null action fails here at construction rather than on the first Execute.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate, the command can always execute.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // CanExecuteChanged fires only when RaiseCanExecuteChanged is called; nothing else
            // raises it.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
