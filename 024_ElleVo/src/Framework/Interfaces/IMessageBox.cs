using Caliburn.Micro;

namespace ElleVo.Framework
{
    /// <summary>
    /// The message box view model that <see cref="MessageBox"/> resolves from the container and
    /// shows through the window manager.
    /// </summary>
    public interface IMessageBox : IScreen
    {
        bool IsModal { get; set; }

        string Caption { get; set; }

        string Message { get; set; }

        MessageBoxButton Buttons { get; set; }

        MessageBoxButton DefaultButton { get; set; }

        MessageBoxImage MessageBoxImage { get; set; }

        bool ShowApplyToAll { get; set; }

        MessageBoxResult Result { get; }

        void OK();

        void Cancel();

        void Yes();

        void No();

        bool WasSelected(MessageBoxResult result);
    }
}
