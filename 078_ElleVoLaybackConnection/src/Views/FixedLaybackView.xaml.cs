/*
 * WPF user control with no code of its own beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class FixedLaybackView : UserControl
    {
        public FixedLaybackView()
        {
            InitializeComponent();
        }
    }
}
