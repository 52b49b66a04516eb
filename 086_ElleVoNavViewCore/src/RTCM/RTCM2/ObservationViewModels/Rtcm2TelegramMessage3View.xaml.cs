/*
 * WPF code-behind for Rtcm2TelegramMessage3View; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.RTCM.RTCM2.ObservationViewModels
{
    public partial class Rtcm2TelegramMessage3View : UserControl
    {
        public Rtcm2TelegramMessage3View()
        {
            InitializeComponent();
        }
    }
}
