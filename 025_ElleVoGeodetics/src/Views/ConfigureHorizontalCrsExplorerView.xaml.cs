using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class ConfigureHorizontalCrsExplorerView : UserControl
    {
        public ConfigureHorizontalCrsExplorerView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
