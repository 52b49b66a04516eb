/*
 * Code-behind for a WPF user control; the constructor only runs InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Views
{
    public partial class DPTi6View : UserControl
    {
        public DPTi6View()
        {
            InitializeComponent();
        }
    }
}
