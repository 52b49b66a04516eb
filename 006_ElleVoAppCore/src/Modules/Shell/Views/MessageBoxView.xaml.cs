/*
 * The control is defined in XAML; this constructor only instantiates it.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
