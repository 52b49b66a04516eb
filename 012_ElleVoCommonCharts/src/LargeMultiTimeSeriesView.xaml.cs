/*
 * WPF user control defined wholly in XAML; the constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    public partial class LargeMultiTimeSeriesView : UserControl
    {
        public LargeMultiTimeSeriesView()
        {
            InitializeComponent();
        }
    }
}
