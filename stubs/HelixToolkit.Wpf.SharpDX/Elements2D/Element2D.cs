// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): 2D overlay elements drawn over the 3D view; plain WPF elements here.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace HelixToolkit.Wpf.SharpDX.Elements2D
{
    public abstract class Element2D : FrameworkElement
    {
    }

    [ContentProperty("Children")]
    public class Panel2D : Element2D
    {
        public ObservableCollection<Element2D> Children { get; } = new ObservableCollection<Element2D>();
    }

    public abstract class ShapeModel2D : Element2D
    {
        public Brush Fill { get; set; }
    }

    public class RectangleModel2D : ShapeModel2D
    {
    }

    /// <summary>
    /// Plain properties here, so XAML bindings to them fail; the library declares them as
    /// dependency properties.
    /// </summary>
    public class TextModel2D : Element2D
    {
        public string Text { get; set; }

        public Brush Foreground { get; set; } = Brushes.Black;

        public Brush Background { get; set; }

        public double FontSize { get; set; } = 12;

        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;
    }
}
