using System;

namespace ElleVo.Surface.SqlSurface.Models
{
    /// <summary>
    /// Loads the contour configurations of the DTMs and removes that of a removed DTM.
    /// </summary>
    public interface IContourService
    {
        /// <summary>
        /// Loads the contour configurations of the registered DTMs.
        /// </summary>
        void LoadContours();

        /// <summary>
        /// Deletes the contour configuration of the DTM with the given id.
        /// </summary>
        void DeleteContourConfiguration(Guid id);
    }
}
