using System;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    /// <summary>
    /// A command taking a parameter of type T whose work and availability are given as delegates;
    /// a parameter of another type is passed on as default(T).
    /// </summary>
    public class DelegateCommand<T> : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;
        private EventHandler canExecuteChanged;

        /// <summary>
        /// canExecute may be null, in which case the command can always execute.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter is T value ? value : default(T));
        }

        public void Execute(object parameter)
        {
            execute(parameter is T value ? value : default(T));
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
