/*
 * Loads the depth control's XAML, with no further logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class DepthView : UserControl
    {
        public DepthView()
        {
            InitializeComponent();
        }
    }
}
