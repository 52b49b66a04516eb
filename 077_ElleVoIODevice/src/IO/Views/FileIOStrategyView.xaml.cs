/*
 * A WPF user control; all of its content comes from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class FileIOStrategyView : UserControl
    {
        public FileIOStrategyView()
        {
            InitializeComponent();
        }
    }
}
