using System;
using System.Threading;
using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// A progress window for a long job: the job reports its status lines through Progress and
    /// the window's Cancel button runs the cancel command that cancels the job's token.
    /// </summary>
    public partial class ProgressDialogViewModel : Screen
    {
        private string statusText;

        public ProgressDialogViewModel(CancellationToken cancellationToken, ICommand cancelCommand)
        {
            CancellationToken = cancellationToken;
            CancelCommand = cancelCommand;
            // Progress<T> posts each report to the context it was made on (the UI thread when
            // made there), so a job on another thread can report safely.
            Progress = new Progress<string>(text => StatusText = text);
        }

        public CancellationToken CancellationToken { get; }

        public ICommand CancelCommand { get; }

        public IProgress<string> Progress { get; }

        public string StatusText
        {
            get => statusText;
            private set { statusText = value; NotifyOfPropertyChange(() => StatusText); }
        }
    }
}
