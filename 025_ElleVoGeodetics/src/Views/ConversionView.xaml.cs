using System.Windows.Controls;

namespace ElleVo.Geodetics.Views;

public partial class ConversionView : UserControl
{
    public ConversionView()
    {
        // Builds the controls declared in XAML; named elements are null until this returns.
        InitializeComponent();
    }
}
