/*
 * WPF user control that only builds its XAML-declared content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class ConfigureEntitiesView : UserControl
    {
        public ConfigureEntitiesView()
        {
            InitializeComponent();
        }
    }
}
