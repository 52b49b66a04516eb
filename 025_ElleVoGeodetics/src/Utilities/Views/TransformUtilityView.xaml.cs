using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class TransformUtilityView : UserControl
    {
        public TransformUtilityView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
