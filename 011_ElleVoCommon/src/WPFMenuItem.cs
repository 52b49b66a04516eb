using System.Windows.Controls;

namespace ElleVo.Common
{
    /// <summary>
    /// A WPF menu item made from its header text; command, parameter and tool tip are set by
    /// the caller.
    /// </summary>
    public class WPFMenuItem : MenuItem
    {
        public WPFMenuItem(string header)
        {
            Header = header;
        }
    }
}
