using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    /// <summary>
    /// A command whose work is asynchronous. While the work runs the command cannot execute again,
    /// and CanExecuteChanged is raised when it starts and when it ends.
    /// </summary>
    public class AsyncDelegateCommand<T> : IAsyncCommand<T>, ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;
        private EventHandler canExecuteChanged;

        /// <summary>
        /// canExecute may be null, in which case the command can execute whenever it is not running.
        /// </summary>
        public AsyncDelegateCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public bool IsExecuting { get; private set; }

        public ICommand Command => this;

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
            return !IsExecuting && (canExecute == null || canExecute(parameter is T value ? value : default(T)));
        }

        public async Task ExecuteAsync(T parameter)
        {
            IsExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await execute(parameter);
            }
            finally
            {
                IsExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        async void ICommand.Execute(object parameter)
        {
            await ExecuteAsync(parameter is T value ? value : default(T));
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An asynchronous command without a parameter.
    /// </summary>
    public class AsyncDelegateCommand : AsyncDelegateCommand<object>, IAsyncCommand
    {
        public AsyncDelegateCommand(Func<Task> execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }

        public Task ExecuteAsync()
        {
            return ExecuteAsync(null);
        }
    }
}
