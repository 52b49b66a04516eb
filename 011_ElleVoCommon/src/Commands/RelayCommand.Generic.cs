using System;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    /// <summary>
    /// A command taking a parameter of type T; a parameter of another type cannot execute.
    /// </summary>
    public class RelayCommand<T> : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;
        private EventHandler canExecuteChanged;

        /// <summary>
        /// A command that can always execute.
        /// </summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// canExecute may be null, in which case the command can always execute.
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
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
            if (!TryConvert(parameter, out var value))
            {
                return false;
            }

            return canExecute == null || canExecute(value);
        }

        public void Execute(object parameter)
        {
            if (TryConvert(parameter, out var value))
            {
                execute(value);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static bool TryConvert(object parameter, out T value)
        {
            if (parameter is T typed)
            {
                value = typed;
                return true;
            }

            // A null parameter stands for T's default when T can hold null.
            value = default;
            return parameter == null && default(T) == null;
        }
    }
}
