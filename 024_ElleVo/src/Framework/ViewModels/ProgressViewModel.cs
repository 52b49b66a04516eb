using System;
using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// A progress window: a title, a fraction done (Value, 0 to 1), a status line and a Cancel
    /// button bound to CancelCommand. Disposing it closes the window.
    /// </summary>
    public class ProgressViewModel : Screen, IDisposable
    {
        private string title;
        private double value;
        private string statusText;
        private ICommand cancelCommand;

        public string Title
        {
            get => title;
            set { title = value; NotifyOfPropertyChange(() => Title); }
        }

        public double Value
        {
            get => value;
            set { this.value = value; NotifyOfPropertyChange(() => Value); }
        }

        public string StatusText
        {
            get => statusText;
            set { statusText = value; NotifyOfPropertyChange(() => StatusText); }
        }

        public ICommand CancelCommand
        {
            get => cancelCommand;
            set { cancelCommand = value; NotifyOfPropertyChange(() => CancelCommand); }
        }

        public void Dispose()
        {
            TryClose();
        }
    }
}
