/*
 * Code-behind for the lever arms control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureLeverArmsView : UserControl
    {
        public ConfigureLeverArmsView()
        {
            InitializeComponent();
        }
    }
}
