/*
 * Code-behind of a WPF user control that only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class StatusView : UserControl
    {
        public StatusView()
        {
            InitializeComponent();
        }
    }
}
