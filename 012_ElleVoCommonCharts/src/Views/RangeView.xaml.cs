/*
 * Code-behind whose constructor only builds RangeView from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class RangeView : UserControl
    {
        public RangeView()
        {
            InitializeComponent();
        }
    }
}
