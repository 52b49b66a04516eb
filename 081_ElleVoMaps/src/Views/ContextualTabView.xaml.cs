/*
 * User control whose constructor just loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class ContextualTabView : UserControl
    {
        public ContextualTabView()
        {
            InitializeComponent();
        }
    }
}
