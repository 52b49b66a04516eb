/*
 * WPF code-behind for Rtcm3TelegramObservationView; the constructor only loads its XAML-defined
 * content, with no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.RTCM.RTCM3.ObservationViewModels
{
    public partial class Rtcm3TelegramObservationView : UserControl
    {
        public Rtcm3TelegramObservationView()
        {
            InitializeComponent();
        }
    }
}
