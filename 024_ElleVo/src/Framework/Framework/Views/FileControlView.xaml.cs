/*
 * Code-behind of a WPF user control; it only builds the control from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.Framework.Views
{
    public partial class FileControlView : UserControl
    {
        public FileControlView()
        {
            InitializeComponent();
        }
    }
}
