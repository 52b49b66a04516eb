/*
 * Code-behind of a WPF user control; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class AngularVelocityFormatterView : UserControl
    {
        public AngularVelocityFormatterView()
        {
            InitializeComponent();
        }
    }
}
