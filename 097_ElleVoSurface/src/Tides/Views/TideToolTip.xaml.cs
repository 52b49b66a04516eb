using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    /// <summary>
    /// Tool tip of the tide chart series: the series title and the datum and unit of its values.
    /// </summary>
    public partial class TideToolTip : UserControl
    {
        public TideToolTip()
        {
            InitializeComponent();
        }
    }
}
