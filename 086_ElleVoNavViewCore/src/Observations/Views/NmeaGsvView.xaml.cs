/*
 * WPF code-behind for NmeaGsvView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGsvView : UserControl
    {
        public NmeaGsvView()
        {
            InitializeComponent();
        }
    }
}
