/*
 * Reads a WP2 file lazily, turning each line into a waypoint through WP2Item.Create and the
 * Wp2Extensions conversions, and skipping lines that fail. Because the method is an iterator, the
 * file opens on the first MoveNext and closes when enumeration ends or the enumerator is disposed.
 * Positions are projected in the working CRS and then converted to geographic coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Microsoft.Extensions.Logging;
using ElleVo.Waypoints;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    public static class Wp2File
    {
        public static IEnumerable<Waypoints.Waypoint> ParseWaypoints(string fileName, IProjectedCrs workingCrs, IVerticalCrs verticalCrs, ILogger logger, Framework.Framework.IFileSyncService fileSyncService)
        {
            // The file name without its extension becomes the category of every waypoint read from
            // this file.
            var subCategory = Path.GetFileNameWithoutExtension(fileName);
            // Name-based GUIDs are deterministic: the same path and item name give the same
            // waypoint id on every read. Two lines with the same name in one file share an id.
            var fileGuid = GuidUtility.Create(GuidUtility.UrlNamespace, fileName);
            using (var sr = File.OpenText(fileName))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    Waypoints.Waypoint wp = null;

                    try
                    {
                        // A malformed line makes Create return null. Reading item.Easting then
                        // throws, the catch below logs it, and the line is skipped.
                        var item = WP2Item.Create(line);
                        var grid = workingCrs.ToProjected2D(item.Easting, item.Northing);

                        wp = new Waypoints.Waypoint(GuidUtility.Create(fileGuid, item.Name), fileSyncService)
                        {
                            Name = item.Name,
                            Category = subCategory.ToWaypointCategory(),
                            Geographic2D = workingCrs.GridToGeo(grid),
                            Elevation = verticalCrs.ToVerticalLength(-item.Altitude),
                            Graphics = new Graphics
                            {
                                SymbolConfig =
                                {
                                    Symbol =
                                    {
                                        Color = item.FgColor.ToWp2Color(),
                                        Symbol = item.Symbol.ToWp2Symbol()
                                    },
                                    Text =
                                    {
                                        Color = item.TextColor.ToWp2Color()
                                    }
                                }
                            },
                            Rings = item.ToRingSet()
                        };
                    }
                    catch (Exception e)
                    {
                        logger.LogWarning(e, "Failed to parse WP2 item");
                    }

                    if (wp != null)
                        yield return wp;
                }
            }
        }
    }
}
