using System.Windows.Controls;

namespace ElleVo.Geodetics.Utilities.Views
{
    public partial class GeodeticFileConversionView : UserControl
    {
        public GeodeticFileConversionView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
