// Stand-in for Xceed.Wpf.Toolkit: the toolkit's message box, handed on to the WPF message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Shows a message with an OK button and returns how it was closed.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }
}
