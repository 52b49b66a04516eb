/*
 * WPF user control whose content comes from XAML markup loaded in its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    public partial class MultiTimeSeriesView : UserControl
    {
        public MultiTimeSeriesView()
        {
            InitializeComponent();
        }
    }
}
