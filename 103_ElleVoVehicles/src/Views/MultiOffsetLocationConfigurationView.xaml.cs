/*
 * WPF user control; its constructor does nothing but load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class MultiOffsetLocationConfigurationView : UserControl
    {
        public MultiOffsetLocationConfigurationView()
        {
            InitializeComponent();
        }
    }
}
