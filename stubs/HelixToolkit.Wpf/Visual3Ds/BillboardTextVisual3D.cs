// Stand-in for HelixToolkit.Wpf: a text label at a 3D position, with its font, colours, border and padding.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A text label anchored at <see cref="Position"/>. This stand-in keeps the text and its look as
    /// properties; it draws no billboard.
    /// </summary>
    public class BillboardTextVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(BillboardTextVisual3D), new UIPropertyMetadata(null));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point3D), typeof(BillboardTextVisual3D), new UIPropertyMetadata(new Point3D()));

        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(
            nameof(FontFamily), typeof(FontFamily), typeof(BillboardTextVisual3D), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(
            nameof(FontSize), typeof(double), typeof(BillboardTextVisual3D), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register(
            nameof(FontWeight), typeof(FontWeight), typeof(BillboardTextVisual3D), new UIPropertyMetadata(FontWeights.Normal));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            nameof(Foreground), typeof(Brush), typeof(BillboardTextVisual3D), new UIPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(Brush), typeof(BillboardTextVisual3D), new UIPropertyMetadata(null));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            nameof(BorderBrush), typeof(Brush), typeof(BillboardTextVisual3D), new UIPropertyMetadata(null));

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            nameof(BorderThickness), typeof(Thickness), typeof(BillboardTextVisual3D), new UIPropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            nameof(Padding), typeof(Thickness), typeof(BillboardTextVisual3D), new UIPropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty DepthOffsetProperty = DependencyProperty.Register(
            nameof(DepthOffset), typeof(double), typeof(BillboardTextVisual3D), new UIPropertyMetadata(0.0));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Point3D Position
        {
            get => (Point3D)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public Brush BorderBrush
        {
            get => (Brush)GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>How far the label is pulled towards the camera so that it is not hidden by the surface it labels.</summary>
        public double DepthOffset
        {
            get => (double)GetValue(DepthOffsetProperty);
            set => SetValue(DepthOffsetProperty, value);
        }
    }
}
