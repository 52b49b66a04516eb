/*
 * Code-behind of the EM3000 decode settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.SimradEM3000Mru.Views
{
    public partial class ConfigureEM3000MruDecodeView : UserControl
    {
        public ConfigureEM3000MruDecodeView()
        {
            InitializeComponent();
        }
    }
}
