/*
 * WPF code-behind for NmeaGllView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGllView : UserControl
    {
        public NmeaGllView()
        {
            InitializeComponent();
        }
    }
}
