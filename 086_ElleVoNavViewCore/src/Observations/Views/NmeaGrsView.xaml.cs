/*
 * WPF code-behind for NmeaGrsView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGrsView : UserControl
    {
        public NmeaGrsView()
        {
            InitializeComponent();
        }
    }
}
