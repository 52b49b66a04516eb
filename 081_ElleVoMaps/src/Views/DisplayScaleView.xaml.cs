/*
 * WPF user control; constructing it builds the element tree its XAML declares.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class DisplayScaleView : UserControl
    {
        public DisplayScaleView()
        {
            InitializeComponent();
        }
    }
}
