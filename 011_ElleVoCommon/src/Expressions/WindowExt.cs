using System.Windows;

namespace ElleVo.Common.Expressions
{
    /// <summary>
    /// The window that a dialog's content looks for among its ancestors to close it with a result.
    /// </summary>
    public class WindowExt : Window
    {
    }
}
