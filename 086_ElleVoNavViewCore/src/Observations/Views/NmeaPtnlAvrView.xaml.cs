/*
 * WPF code-behind for NmeaPtnlAvrView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaPtnlAvrView : UserControl
    {
        public NmeaPtnlAvrView()
        {
            InitializeComponent();
        }
    }
}
