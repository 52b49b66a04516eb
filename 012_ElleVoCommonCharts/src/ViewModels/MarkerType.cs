namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Marker shapes for how scatter points are rendered.
    /// </summary>
    public enum MarkerType
    {
        /// <summary>
        /// Unset, defaults to xamDataChart behavior.
        /// </summary>
        Unset,

        /// <summary>
        /// The series should not use a marker.
        /// </summary>
        None,

        /// <summary>
        /// Automatically choose marker shape based on the series insert index.
        /// </summary>
        Automatic,

        /// <summary>
        /// The shape of the series' marker should be a circle.
        /// </summary>
        Circle,

        /// <summary>
        /// The shape of the series' marker should be a triangle.
        /// </summary>
        Triangle,

        /// <summary>
        /// The shape of the series' marker should be a pyramid
        /// </summary>
        Pyramid,

        /// <summary>
        /// The shape of the series' marker should be a square.
        /// </summary>
        Square,

        /// <summary>
        /// The shape of the series' marker should be a diamond.
        /// </summary>
        Diamond,

        /// <summary>
        /// The shape of the series' marker should be a pentagon.
        /// </summary>
        Pentagon,

        /// <summary>
        /// The shape of the series' marker should be a hexagon.
        /// </summary>
        Hexagon,

        /// <summary>
        /// The shape of the series' marker should be a tetragram.
        /// </summary>
        Tetragram,

        /// <summary>
        /// The shape of the series' marker should be a pentagram.
        /// </summary>
        Pentagram,

        /// <summary>
        /// The shape of the series' marker should be a hexagram.
        /// </summary>
        Hexagram,

        /// <summary>
        /// The series' first marker shape.
        /// </summary>
        Marker1,

        /// <summary>
        /// The shape of the series' marker should be a triangle pointing down.
        /// </summary>
        DownTriangle,

        /// <summary>
        /// A five-pointed star: the pentagram.
        /// </summary>
        Star = Pentagram,

        /// <summary>
        /// A short dash across the line.
        /// </summary>
        LineDash,

        /// <summary>
        /// A small dot at each data point.
        /// </summary>
        DataPoint
    }
}
