/*
 * Code-behind for SimpleTimeSeriesDataView; the constructor only runs InitializeComponent to load
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class SimpleTimeSeriesDataView : UserControl
    {
        public SimpleTimeSeriesDataView()
        {
            InitializeComponent();
        }
    }
}
