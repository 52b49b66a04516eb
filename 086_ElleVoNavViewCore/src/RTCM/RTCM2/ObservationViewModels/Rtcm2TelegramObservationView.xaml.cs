/*
 * WPF code-behind for Rtcm2TelegramObservationView; the constructor only loads its XAML-defined
 * content, with no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.RTCM.RTCM2.ObservationViewModels
{
    public partial class Rtcm2TelegramObservationView : UserControl
    {
        public Rtcm2TelegramObservationView()
        {
            InitializeComponent();
        }
    }
}
