/*
 * Code-behind for a chart view whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    public partial class SimpleTimeSeriesView : UserControl
    {
        public SimpleTimeSeriesView() : base()
        {
            InitializeComponent();
        }
    }
}
