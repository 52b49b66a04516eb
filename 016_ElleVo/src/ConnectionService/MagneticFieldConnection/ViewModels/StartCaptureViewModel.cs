/*
 * Dialog view model that collects a line number and line tag before a capture starts. The
 * DialogScreen base gives it an OK command that closes the dialog with a true result.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using Screen = Caliburn.Micro.Screen;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal abstract class DialogScreen : Screen
    {
        private AsyncDelegateCommand? _okCommand;
        /// <summary>
        /// Created once, on first access.
        /// </summary>
        public AsyncDelegateCommand OkCommand => _okCommand ??= new AsyncDelegateCommand(() =>
        {
            TryClose(true);
            return Task.CompletedTask;
        });
    }

    internal sealed class StartCaptureViewModel : DialogScreen
    {
        public StartCaptureViewModel()
        {
            this.DisplayName = "Capture Details";
        }

        public string LineNumber { get; set; } = string.Empty;
        public string LineTag { get; set; } = string.Empty;
    }
}
