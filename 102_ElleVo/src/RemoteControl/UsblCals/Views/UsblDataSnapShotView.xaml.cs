/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteControl.UsblCals.Views
{
    public partial class UsblDataSnapShotView : UserControl
    {
        public UsblDataSnapShotView()
        {
            InitializeComponent();
        }
    }
}
