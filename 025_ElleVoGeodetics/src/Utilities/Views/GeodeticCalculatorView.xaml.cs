using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class GeodeticCalculatorView : UserControl
    {
        public GeodeticCalculatorView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
