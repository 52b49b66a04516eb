/*
 * WPF code-behind for PKMSOSIView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSOSIView : UserControl
    {
        public PKMSOSIView()
        {
            InitializeComponent();
        }
    }
}
