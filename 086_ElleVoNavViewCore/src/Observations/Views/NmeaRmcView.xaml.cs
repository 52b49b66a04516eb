/*
 * WPF code-behind for NmeaRmcView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaRmcView : UserControl
    {
        public NmeaRmcView()
        {
            InitializeComponent();
        }
    }
}
