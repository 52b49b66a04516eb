/*
 * User control whose constructor only loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.StraightLineConnection.Views
{
    public partial class ConfigureStraightLineView : UserControl
    {
        public ConfigureStraightLineView()
        {
            InitializeComponent();
        }
    }
}
