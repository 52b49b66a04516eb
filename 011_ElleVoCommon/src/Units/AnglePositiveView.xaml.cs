/*
 * Code-behind for the positive angle view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Units
{
    public partial class AnglePositiveView : UserControl
    {
        public AnglePositiveView()
        {
            InitializeComponent();
        }
    }
}
