/*
 * WPF code-behind for PKMSTSIView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSTSIView : UserControl
    {
        public PKMSTSIView()
        {
            InitializeComponent();
        }
    }
}
