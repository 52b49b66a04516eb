using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.ImcaTelemetry.Models
{
    /// <summary>
    /// Provides extensions for <see cref="IReadOnlyList{AnchorData}"/> instances.
    /// </summary>
    static class AnchorDataExtensions
    {
        /// <summary>
        /// Returns a read-only list of anchor data transformed to a specified Geographic2D CRS.
        /// </summary>
        /// <param name="anchors">The source anchor data.</param>
        /// <param name="geographic2DCrs">The target geographic CRS.</param>
        public static IReadOnlyList<AnchorData> Transform(this IReadOnlyList<AnchorData> anchors, IGeographic2DCrs geographic2DCrs)
        {
            // When the target is already the working CRS, the same list instance is returned
            // unchanged.
            if (geographic2DCrs.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                return anchors;
            }

            var result = new List<AnchorData>();
            foreach (var anchor in anchors)
            {
                // Each anchor is assumed to be in the working CRS and is reprojected one by one.
                // Its id and status are copied over unchanged.
                var from = new Geographic2D(anchor.Latitude, anchor.Longitude, Geodesy.Instance.Working.Geog2DCrsCode);
                var target = geographic2DCrs.FromWorking(from);
                result.Add(new AnchorData
                {
                    Id = anchor.Id,
                    Latitude = target.Lat,
                    Longitude = target.Lon,
                    Status = anchor.Status
                });
            }

            return result;
        }
    }
}
