/*
 * Code-behind that only loads the USBL settings control's XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureUsblView : UserControl
    {
        public ConfigureUsblView()
        {
            InitializeComponent();
        }
    }
}
