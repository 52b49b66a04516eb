/*
 * WPF code-behind for NmeaHdtView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaHdtView : UserControl
    {
        public NmeaHdtView()
        {
            InitializeComponent();
        }
    }
}
