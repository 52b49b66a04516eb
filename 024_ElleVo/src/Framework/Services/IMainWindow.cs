using System.Windows;
using System.Windows.Media;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// The main window's view model: its placement, size and icon, bound to the window.
    /// </summary>
    public interface IMainWindow
    {
        WindowState WindowState { get; set; }

        double Left { get; set; }

        double Top { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        ImageSource Icon { get; set; }

        IShell Shell { get; }
    }
}
