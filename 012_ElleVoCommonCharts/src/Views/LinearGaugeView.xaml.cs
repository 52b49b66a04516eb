/*
 * Code-behind for a gauge view whose constructor just builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class LinearGaugeView : UserControl
    {
        public LinearGaugeView()
        {
            InitializeComponent();
        }
    }
}
