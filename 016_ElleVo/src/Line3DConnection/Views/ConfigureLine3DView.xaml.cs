/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Line3DConnection.Views
{
    public partial class ConfigureLine3DView : UserControl
    {
        public ConfigureLine3DView()
        {
            InitializeComponent();
        }
    }
}
