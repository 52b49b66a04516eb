/*
 * A WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.Views
{
    public partial class IoStrategyView : UserControl
    {
        public IoStrategyView()
        {
            InitializeComponent();
        }
    }
}
