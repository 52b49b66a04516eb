using System;
using System.Threading;
using System.Windows;
using ElleVo.Common.Commands;

namespace ElleVo.Framework.ViewModels
{
    public partial class ProgressDialogViewModel
    {
        /// <summary>
        /// A progress window titled displayName for a job that Services.AsyncRun runs; Cancel
        /// cancels the source, and is offered only when canCancel is set. configureWindow is
        /// applied to the window when it is shown.
        /// </summary>
        public ProgressDialogViewModel(string displayName, bool canCancel, CancellationTokenSource cancellationTokenSource, Action<Window> configureWindow)
            : this(cancellationTokenSource.Token, new RelayCommand(_ => cancellationTokenSource.Cancel(), _ => canCancel))
        {
            DisplayName = displayName;
            ConfigureWindow = configureWindow;
        }

        public Action<Window> ConfigureWindow { get; }
    }
}
