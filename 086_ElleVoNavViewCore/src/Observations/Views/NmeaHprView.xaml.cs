/*
 * WPF code-behind for NmeaHprView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaHprView : UserControl
    {
        public NmeaHprView()
        {
            InitializeComponent();
        }
    }
}
