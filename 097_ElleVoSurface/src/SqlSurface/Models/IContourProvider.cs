using System;
using System.Collections.Generic;

namespace ElleVo.Surface.SqlSurface.Models
{
    /// <summary>
    /// Gives the contour configuration of each DTM, and its contours, by the DTM id.
    /// </summary>
    public interface IContourProvider
    {
        /// <summary>
        /// Gets the contour configuration of the DTM with the given id.
        /// </summary>
        ContourConfiguration GetContourConfiguration(Guid id);

        /// <summary>
        /// Gets the contours (level and line points) of the DTM with the given id, or null.
        /// </summary>
        IList<Tuple<double, IList<System.Windows.Point>>> GetContours(Guid id);

        /// <summary>
        /// Saves all contour configurations.
        /// </summary>
        void SaveContours();
    }
}
