using System;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    /// <summary>
    /// A command whose work and whose availability are given as delegates.
    /// CanExecuteChanged follows WPF's requery (CommandManager) and RaiseCanExecuteChanged.
    /// </summary>
    public class RelayCommand : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;
        private EventHandler canExecuteChanged;

        /// <summary>
        /// A command that can always execute.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// canExecute may be null, in which case the command can always execute.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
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
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
