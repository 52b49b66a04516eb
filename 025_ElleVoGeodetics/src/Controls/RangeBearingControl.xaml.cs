/*
 * Edits a RangeBearing value through two text boxes and keeps it in step with a dependency
 * property. When the property changes, the callback writes formatted range and bearing text into
 * the boxes. When the control loses focus, both texts are parsed and a new RangeBearing is stored,
 * which runs the callback again and reformats the boxes.
 */
namespace ElleVo.Geodetics.Controls;
using System.Windows;
using System.Windows.Controls;
using ElleVo.Geodetics;
using ElleVo.Common.Units;
/// <summary>
/// Interaction logic for RangeBearingControl.xaml
/// </summary>
public partial class RangeBearingControl : UserControl
{
    /// <summary>
    /// Binds two way by default, so a value parsed on lost focus flows back to the bound source
    /// without Mode=TwoWay in XAML.
    /// </summary>
    public static readonly DependencyProperty RangeBearingProperty =
        DependencyProperty.Register(
            nameof(RangeBearing),
            typeof(RangeBearing),
            typeof(RangeBearingControl),
            new FrameworkPropertyMetadata(default(RangeBearing),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnRangeBearingChanged)
    );
    public RangeBearingControl()
    {
        InitializeComponent();
    }

    public RangeBearing RangeBearing
    {
        get => GetValue(RangeBearingProperty) as RangeBearing;
        set => SetValue(RangeBearingProperty, value);
    }
    public static void OnRangeBearingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        // A null new value empties both boxes, so no stale text is parsed back on lost focus.
        if (obj is RangeBearingControl ctl && args.NewValue is RangeBearing value)
        {
            ctl.rangeTextBox.Text = value.Range.ToDistanceString();
            ctl.bearingTextBox.Text = value.Bearing.ToDisplayAngleString();
        }
        else if (obj is RangeBearingControl cleared && args.NewValue == null)
        {
            cleared.rangeTextBox.Text = string.Empty;
            cleared.bearingTextBox.Text = string.Empty;
        }
    }
    private void UserControl_LostFocus(object sender, RoutedEventArgs e)
    {
        try
        {
            // If either parse throws, the catch below leaves the property and the typed text as
            // they are.
            Length range = Length.Parse(rangeTextBox.Text, Length.DistanceUnitOfMeasureCode);
            Angle bearing = Angle.Parse(bearingTextBox.Text);
            SetValue(RangeBearingProperty, new RangeBearing { Range = range, Bearing = bearing });
        }
        catch
        {
            ; // ignore parse errors
        }
    }
}
