/*
 * Loads the sound velocity markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SoundVelocityView : UserControl
    {
        public SoundVelocityView()
        {
            InitializeComponent();
        }
    }
}
