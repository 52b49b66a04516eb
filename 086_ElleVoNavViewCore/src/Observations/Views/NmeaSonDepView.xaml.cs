/*
 * WPF code-behind for NmeaSonDepView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaSonDepView : UserControl
    {
        public NmeaSonDepView()
        {
            InitializeComponent();
        }
    }
}
