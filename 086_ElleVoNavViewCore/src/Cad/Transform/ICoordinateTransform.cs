using ElleVo.Common.Cad;
using System.Windows;

namespace ElleVo.NavViewCore.Cad.Transform {

    /// <summary>
    /// Implementors must transform both Input and Data coordinates
    /// <para>Input: (i.e. CRS from user)=> Working CRS => Data (i.e. CRS when writing)</para>
    /// </summary>
    public interface ICoordinateTransform {

        int SourceCrs { get; }
        int TargetCrs { get; }
                
        /// <summary>
        /// All data coming into the project is transformed (i.e. the drawing loading, the point data entered by the user)
        /// and converts it to the working CRS
        /// <para>Input: (i.e. CRS from user)=> Working CRS </para>
        /// </summary>
        Point TransformCoordinate(Point source);

        /// <summary>
        /// The node overloads must apply the same mapping as the Point overload so that mixed
        /// geometry stays aligned.
        /// </summary>
        PolylineNodeR TransformCoordinate(PolylineNodeR source);
        PolylineNode TransformCoordinate(PolylineNode source);

        /// <summary>
        /// When this is false, X and Y scale differently, so use TransformDistanceX or
        /// TransformDistanceY instead of TransformDistance.
        /// </summary>
        bool HasEqualScale { get; }
        double TransformDistance(double source);
        double TransformDistanceX(double source);
        double TransformDistanceY(double source);

        /// <summary>
        /// Takes and returns radians.
        /// </summary>
        double TransformRotation(double radians);
    }
}
