using System.Windows.Controls;

namespace ElleVo.Gis.Layers.Views
{
    public partial class SelectCrsView : UserControl
    {
        public SelectCrsView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
