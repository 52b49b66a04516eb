/*
 * Loads the XAML of the INS configuration control and does nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureIxBlueInsView : UserControl
    {
        public ConfigureIxBlueInsView()
        {
            InitializeComponent();
        }
    }
}
