/*
 * WPF code-behind for NmeaVtgView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaVtgView : UserControl
    {
        public NmeaVtgView()
        {
            InitializeComponent();
        }
    }
}
