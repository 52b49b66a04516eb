using System.Windows.Controls;

namespace ElleVo.Gis.ShapeFile.Views;

/// <summary>
/// Interaction logic for ShapeFileLayerView.xaml
/// </summary>
public partial class ShapeFileLayerView : UserControl
{
    /// <summary>
    /// Built from the partial class generated from the paired markup file.
    /// </summary>
    public ShapeFileLayerView()
    {
        // Loads the markup layout; named elements are null before this call.
        InitializeComponent();
    }
}
