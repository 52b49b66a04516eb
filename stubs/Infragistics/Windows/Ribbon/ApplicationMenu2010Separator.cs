// Stand-in for Infragistics WPF (Ribbon): ApplicationMenu2010Separator, a plain WPF separator.
namespace Infragistics.Windows.Ribbon
{
    public class ApplicationMenu2010Separator : System.Windows.Controls.Separator
    {
    }
}
