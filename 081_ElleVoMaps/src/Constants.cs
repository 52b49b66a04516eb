using System;

namespace ElleVo.Maps
{
    internal static class Constants
    {
        // default scale factors for drawing to the screen
        // the realToIdeal will scale real coordinate units to drag coordinate units
        public const double DefaultRealToIdeal = 300.0;
        /// <summary>
        /// Reciprocal of DefaultRealToIdeal: 1 / 300 = 0.00333...
        /// </summary>
        public const double DefaultIdealToReal = 0.0033333333333333335;

        // infinity width for geometry objects
        // Note: WPF Geometry objects do not support double.PositiveInfinity or
        //       double.MaxValue for rectangle widths.  The max is actually half
        //       of int.MaxValue.  This value will break a lot of map calculations.
        //       All graphics directed to the device will be clipped to the display
        //       size.
        public const Int32 IdealInfiniteWidth = (int.MaxValue / 2) - 1;
        /// <summary>
        /// Roughly 1073741822 × (1/300) ≈ 3579139.4 real units.
        /// </summary>
        public const double RealInfiniteWidth = (IdealInfiniteWidth * DefaultIdealToReal);

        // the maximum font size (eg. EmSize) must be <= 35791.39406666667
        // in order to avoid a runtime error:
        //
        //    System.IO.FileFormatException
        //    Invalid font size.
        //
        // the greatest mutiplier of em size will be used for scaling the
        // line thickness of the grid lines.  assuming a 6pt grid label font, 
        // the smallest line thickness should be 100 * 6 = 600pt.  assuming a 
        // 72dpi font, that will consume 600 / 72 = 8.33" of the screen!
        public const double GreatestMutiplierOfEm = 100.0;     // given the app constraints
        /// <summary>
        /// Equals (int.MaxValue / 2) / 60000, so keep it in step with the limit described above.
        /// </summary>
        public const double MaxFontEmSize = 35791.39406666667;
    }

    /// <summary>
    /// The order matters if values are stored as numbers: inserting a member shifts every later
    /// value, with Empty staying 0.
    /// </summary>
    public enum EntitySymbolType
    {
        Empty,
        Cross,
        X,
        Square,
        Triangle,
        Circle,
        Anchor,
        Tripod,
        CrossInCircle,
        Plus,
        Star,
        Arrow,
        Diamond,
        DiamondMarker,
        SolidRingCrossBox,
        Arrowhead,
        Pointer,
        Dot,
        CircleX,
        Asterisk,
        Hollow,
        Cargo,
        ROV,
        Person,
        Platform,
        Vessel,
        Victim,
        SwimmerXor,
        Sphere,
        MinusInCircle,
        SymbolA,
        SymbolC
    }

    public enum GraphicsOption2D
    {
        Default,
        Dimensions,
        Visual,
        Raster,
        SymbolOnly,
    }

    public enum MapCoordinateDisplayType
    {
        Grid,
        Geographic
    }

    public enum MapGridDisplayLevel
    {
        Front,
        Back
    }

    public enum MapGridDisplayType
    {
        None,
        Projected,
        Geographic,
        ProjectedTick,
        GeographicTick,
        // Another name of Geographic (the longitude/latitude grid), as 102's USBL calibration map
        // names it.
        RectangularLongitudeLatitude = Geographic
    }

    public enum PositionOrigin
    {
        TopLeft,
        TopCenter,
        TopRight,
        Center,
        CenterRight,
        CenterLeft,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Bottom = BottomCenter,
        LeftCenter = CenterLeft
    }

    public enum RulerUnitDisplayOption
    {
        FromPreferences,
        Dynamic,
        Override
    }

    public enum SizeUnits
    {
        Pixels,
        Map
    }

    /// <summary>
    /// This is not System.Windows.VerticalAlignment; the text view model uses this type for its
    /// option list.
    /// </summary>
    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }
}
