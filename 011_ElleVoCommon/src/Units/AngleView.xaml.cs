/*
 * Code-behind for the angle view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Units
{
    public partial class AngleView : UserControl
    {
        public AngleView()
        {
            InitializeComponent();
        }
    }
}
