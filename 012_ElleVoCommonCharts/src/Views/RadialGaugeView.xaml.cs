/*
 * Code-behind that only loads RadialGaugeView's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class RadialGaugeView : UserControl
    {
        public RadialGaugeView()
        {
            InitializeComponent();
        }
    }
}
