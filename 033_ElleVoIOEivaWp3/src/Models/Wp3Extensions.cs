/*
 * Extension helpers that turn deserialized WP3 data into waypoints for Wp3Device's sync.
 * ToNavViewWaypoints builds each waypoint's name, category, visibility, position, elevation,
 * colours and rings using the helpers below. IsEqual then decides whether an existing waypoint
 * needs updating.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

using Microsoft.Extensions.Logging;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.Waypoints;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    internal static class Wp3Extensions
    {
        /// <summary>
        /// "Survey" gives "EIVA-Survey"; the same mapping is used for reading, renaming and
        /// deleting, so categories always line up with file names.
        /// </summary>
        public static string ToWaypointCategory(this string subCategory)
        {
            return Wp3Device.WaypointCategory + "-" + subCategory;
        }

        /// <summary>
        /// Yields lazily, and a null document, Waypoint element or STATICOBJECT list yields
        /// nothing. An unparsable ContainerGuid throws to the caller. Ids come from the container
        /// and object GUIDs joined by Combine, so they are the same on every read of the file,
        /// which the Id join depends on.
        /// </summary>
        public static IEnumerable<WaypointRevision> ToNavViewWaypoints(this Wp3 wp3, string subCategory,
            IWaypointService waypointService, IProjectedCrs workingCrs, IVerticalCrs verticalCrs, ILogger logger)
        {
            if (wp3?.Waypoint?.STATICOBJECT == null) yield break;
            var containerId = Guid.Parse(wp3.ContainerGuid);
            foreach (var i in wp3.Waypoint.STATICOBJECT)
            {
                WaypointRevision wpRev = null;
                try
                {
                    // X and Y are metres in the working grid and are converted to geographic
                    // through that same CRS below.
                    var p2D = new Projected2D(
                        Length.FromMetres(i.PositionX),
                        Length.FromMetres(i.PositionY))
                    {
                        CrsCode = workingCrs.CrsCode
                    };
                    wpRev = new WaypointRevision
                    {
                        Revision = i.RevisionNumber,
                        Waypoint = new Waypoints.Waypoint(containerId.Combine(Guid.Parse(i.GUID)), waypointService.FileSyncService)
                        {
                            Name = i.NAME,
                            Category = subCategory.ToWaypointCategory(),
                            Active = i.VISIBLE.ToBool(),
                            Geographic2D = workingCrs.GridToGeo(p2D),
                            Elevation = Length.FromMetres(i.PositionZ),
                            Graphics = new Graphics
                            {
                                SymbolConfig =
                                {
                                    Symbol =
                                    {
                                        Color = i.Color.ToWp3Color().ToContrastingColor()
                                    },
                                    Text =
                                    {
                                        Color = i.LabelColor.ToWp3Color().ToContrastingColor(),
                                        IsVisible = i.ShowName.ToBool()
                                    }
                                }
                            },
                            Rings = i.Ellipses.ToRingSet(workingCrs)
                        }
                    };
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Error parsing WP3 waypoint {Id}", i.GUID);
                }

                // C# forbids yield return inside a try that has a catch, so the result is held and
                // yielded here; failed entries, already logged, are skipped.
                if (wpRev != null)
                    yield return wpRev;
            }
        }

        /// <summary>
        /// Case-insensitive match on "TRUE"; any other text gives false, and a null string throws.
        /// </summary>
        public static bool ToBool(this string eivaValue)
        {
            return eivaValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Space-separated bytes: three tokens are R G B with full alpha ("0 128 255"), four are A
        /// R G B ("128 0 0 255" is half-transparent blue). Other counts give red, and a non-numeric
        /// or over-255 token throws.
        /// </summary>
        public static Color ToWp3Color(this string eivaValue)
        {
            var tokens = eivaValue.Split(' ');
            switch (tokens.Length)
            {
                case 3:
                    return Color.FromArgb(255, byte.Parse(tokens[0]), byte.Parse(tokens[1]), byte.Parse(tokens[2]));
                case 4:
                    return Color.FromArgb(
                        byte.Parse(tokens[0]), byte.Parse(tokens[1]), byte.Parse(tokens[2]), byte.Parse(tokens[3]));
            }

            return Colors.Red;
        }

        /// <summary>
        /// Luma uses Rec. 709 weights on the linear scRGB channels. Colours above 0.25 are kept,
        /// and darker ones get their hue turned 180 degrees with saturation and value unchanged.
        /// Pure blue has luma 0.0722, so it is rotated.
        /// </summary>
        public static Color ToContrastingColor(this Color color)
        {
            var luma = 0.2126 * color.ScR + 0.7152 * color.ScG + 0.0722 * color.ScB;
            if (luma > 0.25) return color;

            ColorHelpers.ToHsv(color, out var h, out var s, out var v);
            h = (h + 180) % 360;
            return ColorHelpers.ColorFromHsv(h, s, v);
        }

        /// <summary>
        /// A null Ellipses gives an empty set; each ellipse's radius goes through the working CRS,
        /// and an ellipse without a LineStyle gets a yellow ring.
        /// </summary>
        public static RingSet ToRingSet(this Ellipses ellipses, IProjectedCrs workingCrs)
        {
            var rs = new RingSet();
            if (ellipses == null) return rs;
            foreach (var i in ellipses.Ellipse)
            {
                rs.Rings.Add(new Ring
                {
                    Radius = workingCrs.ToLength(i.RADIUS),
                    Color = i.LineStyle?.Color.ToWp3Color() ?? Colors.Yellow
                });
            }
            return rs;
        }

        /// <summary>
        /// Returns true if the 'this' WaypointRevision and 'other' Waypoint match in name, active state,
        /// position, elevation, symbol and label colours and label visibility.
        /// </summary>
        public static bool IsEqual(this WaypointRevision waypointRevision, Waypoints.Waypoint other)
        {
            // A null other counts as different, so the caller updates.
            if (other == null) return false;
            return waypointRevision.Waypoint.Name == other.Name
                   && waypointRevision.Waypoint.Active == other.Active
                   && waypointRevision.Waypoint.Geographic2D == other.Geographic2D
                   && waypointRevision.Waypoint.Elevation == other.Elevation
                   && waypointRevision.Waypoint.Graphics.SymbolConfig.Symbol.Color == other.Graphics.SymbolConfig.Symbol.Color
                   && waypointRevision.Waypoint.Graphics.SymbolConfig.Text.Color == other.Graphics.SymbolConfig.Text.Color
                   && waypointRevision.Waypoint.Graphics.SymbolConfig.Text.IsVisible == other.Graphics.SymbolConfig.Text.IsVisible
                ;
        }
    }
}
