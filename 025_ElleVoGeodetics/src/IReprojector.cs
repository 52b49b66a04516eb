using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// Horizontal coordinate reprojection interface.
    /// </summary>
    public interface IReprojector
    {
        /// <summary>
        /// The source crs id.
        /// </summary>
        int SourceCrsId { get; }

        /// <summary>
        /// The target crs id.
        /// </summary>
        int TargetCrsId { get; }

        /// <summary>
        /// The reprojection description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Projects source coordinate into the target 2DCrs
        /// </summary>
        Coordinate Reproject(Coordinate coordinate);

        /// <summary>
        /// Projects source coordinates into the target 2DCrs
        /// </summary>
        Coordinate[] Reproject(Coordinate[] c);
    }

    /// <summary>
    /// Horizontal coordinate reprojection interface.
    /// </summary>
    /// <typeparam name="TSource">Source 2DCrs</typeparam>
    /// <typeparam name="TTarget">Target 2DCrs</typeparam>
    public interface IReprojector<in TSource, out TTarget> : IReprojector
        where TSource : Coordinate
        where TTarget : Coordinate
    {
        /// <summary>
        /// Projects source coordinate into the target 2DCrs
        /// </summary>
        TTarget Reproject(TSource coordinate);

        /// <summary>
        /// Projects source coordinates into the target 2DCrs
        /// </summary>
        TTarget[] Reproject(TSource[] c);
    }
}
