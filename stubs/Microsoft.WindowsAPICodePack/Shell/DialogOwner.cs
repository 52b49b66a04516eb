// Stand-in for Microsoft.WindowsAPICodePack: finds the WPF window that owns a shell dialog and wraps its handle for WinForms.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>The application's active window (else its main window), as a WinForms dialog owner.</summary>
    internal sealed class DialogOwner : System.Windows.Forms.IWin32Window
    {
        public DialogOwner(Window window)
        {
            Handle = window != null ? new WindowInteropHelper(window).Handle : IntPtr.Zero;
        }

        public IntPtr Handle { get; }

        public static Window Find()
        {
            var application = Application.Current;
            if (application == null || !application.Dispatcher.CheckAccess())
                return null;

            var window = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
            return window != null && window.IsVisible ? window : null;
        }
    }
}
