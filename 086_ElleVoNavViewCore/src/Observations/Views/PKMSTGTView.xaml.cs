/*
 * WPF code-behind for PKMSTGTView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSTGTView : UserControl
    {
        public PKMSTGTView()
        {
            InitializeComponent();
        }
    }
}
