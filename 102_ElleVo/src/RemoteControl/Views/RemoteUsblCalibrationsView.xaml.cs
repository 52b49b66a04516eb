/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteControl.Views
{
    public partial class RemoteUsblCalibrationsView : UserControl
    {
        public RemoteUsblCalibrationsView()
        {
            InitializeComponent();
        }
    }
}
