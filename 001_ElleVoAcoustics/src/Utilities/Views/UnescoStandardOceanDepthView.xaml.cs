/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Utilities.Views
{
    public partial class UnescoStandardOceanDepthView : UserControl
    {
        public UnescoStandardOceanDepthView()
        {
            InitializeComponent();
        }
    }
}
