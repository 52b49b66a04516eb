/*
 * Code-behind for a WPF window; the constructor only runs InitializeComponent.
 */
using System.Windows;

namespace ElleVo.Acoustics.Views
{
    public partial class MeasureBaselinesWindow : Window
    {
        public MeasureBaselinesWindow()
        {
            InitializeComponent();
        }
    }
}
