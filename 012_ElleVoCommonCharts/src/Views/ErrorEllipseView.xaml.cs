/*
 * Code-behind that only builds ErrorEllipseView from its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class ErrorEllipseView : UserControl
    {
        public ErrorEllipseView()
        {
            InitializeComponent();
        }
    }
}
