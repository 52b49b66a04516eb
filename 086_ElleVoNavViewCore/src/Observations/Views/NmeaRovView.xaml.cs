/*
 * WPF code-behind for NmeaRovView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaRovView : UserControl
    {
        public NmeaRovView()
        {
            InitializeComponent();
        }
    }
}
