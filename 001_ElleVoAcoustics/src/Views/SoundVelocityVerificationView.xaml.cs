/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Views
{
    public partial class SoundVelocityVerificationView : UserControl
    {
        public SoundVelocityVerificationView()
        {
            InitializeComponent();
        }
    }
}
