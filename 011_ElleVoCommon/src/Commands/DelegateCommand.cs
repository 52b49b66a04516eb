using System;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    /// <summary>
    /// A command without a parameter whose work and whose availability are given as delegates.
    /// CanExecuteChanged follows WPF's requery (CommandManager) and RaiseCanExecuteChanged.
    /// </summary>
    public class DelegateCommand : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;
        private EventHandler canExecuteChanged;

        /// <summary>
        /// A command that can always execute.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// canExecute may be null, in which case the command can always execute.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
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
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
