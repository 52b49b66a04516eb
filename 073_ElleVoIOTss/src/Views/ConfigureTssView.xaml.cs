/*
 * Code-behind for the TSS configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class ConfigureTssView : UserControl
    {
        public ConfigureTssView()
        {
            InitializeComponent();
        }
    }
}
