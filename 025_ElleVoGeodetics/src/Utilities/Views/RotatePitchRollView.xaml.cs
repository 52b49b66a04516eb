using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class RotatePitchRollView : UserControl
    {
        public RotatePitchRollView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
