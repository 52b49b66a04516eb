/*
 * WPF code-behind for NmeaVhwView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaVhwView : UserControl
    {
        public NmeaVhwView()
        {
            InitializeComponent();
        }
    }
}
