/*
 * WPF code-behind for NmeaGstView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGstView : UserControl
    {
        public NmeaGstView()
        {
            InitializeComponent();
        }
    }
}
