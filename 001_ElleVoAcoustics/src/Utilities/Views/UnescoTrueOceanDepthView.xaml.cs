/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Utilities.Views
{
    public partial class UnescoTrueOceanDepthView : UserControl
    {
        public UnescoTrueOceanDepthView()
        {
            InitializeComponent();
        }
    }
}
