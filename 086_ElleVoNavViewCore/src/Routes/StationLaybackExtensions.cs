/*
 * Turns a list of station and layback pairs into the LaybackSegment list used for layback lookup.
 * ToLogicalLaybacks inserts ramp points, so each change in layback spreads over a station span
 * equal to the size of the change. ToLaybackSegments joins consecutive points into interpolating
 * segments and adds open-ended segments before the first point and after the last.
 */
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using System.Collections;
using System.Linq.Expressions;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Caliburn.Micro;
using NetTopologySuite.Dissolve;
using NetTopologySuite.Triangulate.Tri;


namespace ElleVo.NavViewCore.Routes
{
    public static class StationLaybackExtensions
    {
        public static IEnumerable<StationLayback> ToLogicalLaybacks(this IList<StationLayback> items)
        {
            // An empty list makes First() throw; the first point passes through unchanged.
            StationLayback prev = items.First();
            yield return prev;

            foreach (StationLayback item in items.Skip(1))
            {
                // prev only moves when the layback changes; with equal laybacks just its layback
                // is compared, so a stale station does no harm.
                if (item.Layback == prev.Layback)
                {
                    yield return item;
                    continue;
                }

                // Decrease: the old layback holds up to the item's station and the new one is
                // reached after it. Prev 50 and an item at 1000 with 30 give delta -20 and points
                // (1000, 50) and (1020, 30).
                if (item.Layback < prev.Layback)
                {
                    Length deltaLayback = item.Layback - prev.Layback;
                    yield return new StationLayback()
                    {
                        Station = item.Station,
                        Layback = prev.Layback
                    };

                    yield return new StationLayback()
                    {
                        Station = item.Station - deltaLayback,
                        Layback = item.Layback
                    };
                }

                // Increase: the ramp ends at the item's station. Prev 30 and an item at 1000 with
                // 50 give (980, 30) and (1000, 50).
                if (item.Layback > prev.Layback)
                {
                    Length deltaLayback = item.Layback - prev.Layback;

                    yield return new StationLayback()
                    {
                        Station = item.Station - deltaLayback,
                        Layback = prev.Layback
                    };

                    yield return new StationLayback()
                    {
                        Station = item.Station,
                        Layback = item.Layback
                    };
                }

                prev = item;
            }
        }
        public static IEnumerable<LaybackSegment> ToLaybackSegments(this ICollection<StationLayback> items)
        {
            // No points: one segment spans all stations with zero layback.
            if (items == null || items.Count == 0)
            {
                yield return new LaybackSegment()
                {
                    StartStation = Length.NegativeInfinity,
                    StartLayback = Length.Empty,
                    EndStation = Length.PositiveInfinity,
                    EndLayback = Length.Empty
                };
                yield break;
            }

            StationLayback prev = items.First();

            // Before the first point its layback holds constant; equal start and end laybacks mean
            // interpolation never meets the infinite start.
            yield return new LaybackSegment()
            {
                StartStation = Length.NegativeInfinity,
                StartLayback = prev.Layback,
                EndStation = prev.Station,
                EndLayback = prev.Layback,
            };

            // Each pair of neighbours gives one interpolating segment. Neighbouring segments share
            // their boundary layback, so a station on a boundary gets the same value from either
            // segment.
            foreach (var item in items.Skip(1))
            {
                yield return new LaybackSegment()
                {
                    StartStation = prev.Station,
                    StartLayback = prev.Layback,
                    EndStation = item.Station,
                    EndLayback = item.Layback
                };

                prev = item;
            }

            // After the last point its layback holds constant up to positive infinity.
            yield return new LaybackSegment()
            {
                StartStation = prev.Station,
                StartLayback = prev.Layback,
                EndStation = Length.PositiveInfinity,
                EndLayback = prev.Layback,
            };
        }
    }
}
