using System;
using System.Threading;
using System.Windows.Input;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// Cancels a CancellationTokenSource; it can run once, until the source is cancelled.
    /// </summary>
    public class CancelCommand : ICommand
    {
        private readonly CancellationTokenSource source;

        public CancelCommand(CancellationTokenSource source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return !source.IsCancellationRequested;
        }

        public void Execute(object parameter)
        {
            try
            {
                source.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // The operation has already finished and released its source.
            }
        }
    }
}
