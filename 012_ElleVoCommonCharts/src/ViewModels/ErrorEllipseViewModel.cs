using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Charts.LocalizedResources;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{

    /// <summary>
    /// Contains the information to display an Error Elipse in a position plot
    /// </summary>
    public class ErrorEllipseViewModel : ViewModelBase
    {
        public ErrorEllipseViewModel()
        {
        }

        /// <summary>
        /// Name of the ellipse. Associates the ellipse with a specific data source
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// X Coordinate. Note this is in 'Chart' coordinates. Not true geographical. Must be translated prior to display
        /// you can bind this directly to canvas coordinates.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Text values are computed without change notice; the view sees new numbers only when it
        /// rebinds.
        /// </summary>
        public string XString => $"{Strings.XAvg} {X:0.00}";
        
        /// <summary>
        /// Y Coordinate. Note this is in 'Chart' coordinates. Not true geographical. Must be translated prior to display
        /// you can bind this directly to canvas coordinates.
        /// </summary>
        public double Y { get; set; }
        public string YString => $"{Strings.YAvg} {Y:0.00}";
        public double SemiMajorAxis { get; set; }
        public string SemiMajorAxisString => $"{Strings.SemiMajor} {SemiMajorAxis:0.00}";
        public double SemiMinorAxis { get; set; }
        public string SemiMinorAxisString => $"{Strings.SemiMinor} {SemiMinorAxis:0.00}";
        /// <summary>
        /// Ellipse size is the full axis length, twice each semi-axis; a semi-major axis of 3 gives
        /// a width of 6.
        /// </summary>
        public double Width => SemiMajorAxis * 2;
        public double Height => SemiMinorAxis * 2;
        /// <summary>
        /// Azimuth is measured from north while the drawing rotates from the x axis, hence the 90
        /// degree offset; azimuth 90 gives no rotation.
        /// </summary>
        public double Rotation => Azimuth - 90;
        public double Azimuth { get; set; }
        public string AzimuthString => $"{Strings.Azimuth} {Azimuth:0.00}";
        public double NegSemiMajorAxis => -SemiMajorAxis;
        public double NegSemiMinorAxis => -SemiMinorAxis;
        public Brush Brush { get; set; }
        /// <summary>
        /// The negative margin moves the ellipse's top-left corner so its centre sits on X and Y.
        /// </summary>
        public Thickness Margin => new Thickness(-SemiMajorAxis, -SemiMinorAxis, 0, 0);
    }
}
