/*
 * Lets a view model expose a readable, writable WPF background color.
 */
using System.Windows.Media;

namespace ElleVo.BigTextView.ViewModels
{
    internal interface IHaveConfigurableBackgroundColor
    {
        Color BackgroundColor { get; set; }
    }
}
