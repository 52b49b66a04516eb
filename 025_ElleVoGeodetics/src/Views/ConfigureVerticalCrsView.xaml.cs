using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class ConfigureVerticalCrsView : UserControl
    {
        public ConfigureVerticalCrsView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
