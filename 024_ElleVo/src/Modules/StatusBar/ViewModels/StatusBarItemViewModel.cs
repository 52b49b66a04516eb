/*
 * A bindable view model: Message can change later and notifies the view, while Width is fixed at
 * construction and never raises a notification.
 */
using System.Windows;
using Caliburn.Micro;

namespace ElleVo.Modules.StatusBar.ViewModels
{
    /// <summary>
    /// One field of the status bar: its text and its width.
    /// </summary>
    public class StatusBarItemViewModel : PropertyChangedBase
    {
        private string message;

        public StatusBarItemViewModel(string message, GridLength width)
        {
            this.message = message;
            Width = width;
        }

        public string Message
        {
            get { return message; }
            set
            {
                // Comparing first means that assigning the same text raises no PropertyChanged, so
                // bound views are not refreshed needlessly.
                if (message != value)
                {
                    message = value;
                    NotifyOfPropertyChange(() => Message);
                }
            }
        }

        public GridLength Width { get; }
    }
}
