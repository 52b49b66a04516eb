// Stand-in for Infragistics WPF (Ribbon): XamRibbonWindow, the window that hosts a ribbon; a plain WPF window here.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbonWindow : Window
    {
    }
}
