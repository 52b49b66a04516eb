using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class CoordinateSystemView : UserControl
    {
        public CoordinateSystemView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
