using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.DTM {

    /// <summary>
    /// Base interface for DTM files. Handles:
    /// - Selecting which dtm to use in UI view.
    /// - Display status.
    /// - Layer order.
    /// - Surface elevation and profiles.
    /// - Crs information.
    /// - Rendering properties.
    /// </summary>
    public interface IDtm : IQueryableDtm {

        /// <summary>
        /// Raw grid cell values for rendering purposes.
        /// </summary>
        PackedGrid GridData { get; }

        /// <summary>
        /// Flags whether the DTM should be drawn
        /// </summary>
        bool Display { get; }

        /// <summary>
        /// The working Vertical CRS.
        /// </summary>
        IVerticalCrs VerticalCrs { get; }
        /// <summary>
        /// Raised when display, layer or rendering state changes, so views should redraw when it
        /// fires.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Maximum X of the loaded grid in the working horizontal CRS.
        /// </summary>
        double MaxX { get; }

        /// <summary>
        /// Min and Max coordinates of the loaded grid in Working Horizontal CRS.
        /// </summary>
        double MinX { get; }

        double MinY { get; }

        double MaxY { get; }

        /// <summary>
        /// Elevation range of the grid, in the working vertical CRS.
        /// </summary>
        double MinZ { get; }

        double MaxZ { get; }

        /// <summary>
        /// Total Number of grid cells in the file 
        /// </summary>
        int NumPoints { get; }

        /// <summary>
        /// Service used to convert the elevation and profile queries into grid values to illuminate map layer.
        /// </summary>
        IMapLayerRenderService MapLayerRenderService { get; }

    }
}
