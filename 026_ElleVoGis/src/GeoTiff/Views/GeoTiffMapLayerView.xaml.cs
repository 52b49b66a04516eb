using System.Windows.Controls;

namespace ElleVo.Gis.GeoTiff.Views
{
    public partial class GeoTiffMapLayerView : UserControl
    {
        public GeoTiffMapLayerView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
