using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class EditVerticalCrsView : UserControl
    {
        public EditVerticalCrsView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
