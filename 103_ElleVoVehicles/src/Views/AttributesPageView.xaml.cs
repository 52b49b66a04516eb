/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class AttributesPageView : UserControl
    {
        public AttributesPageView()
        {
            InitializeComponent();
        }
    }
}
