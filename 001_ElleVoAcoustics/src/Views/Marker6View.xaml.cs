/*
 * Code-behind for a WPF user control; the constructor only runs InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Views
{
    public partial class Marker6View : UserControl
    {
        public Marker6View()
        {
            InitializeComponent();
        }
    }
}
