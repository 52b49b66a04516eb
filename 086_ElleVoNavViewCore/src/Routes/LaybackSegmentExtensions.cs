/*
 * Looks up a station's layback from station ranges. The extension method takes the first segment,
 * in collection order, whose range holds the station. Each segment interpolates linearly between
 * its two end laybacks.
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
    public static class LaybackSegmentExtensions
    {
        public static Length GetLayback(this ICollection<LaybackSegment> laybackSegments, Length station)
        {
            // An empty collection, or one with no segment covering the station, gives Length.Empty
            // instead of throwing.
            if (laybackSegments.Count == 0)
            {
                return Length.Empty;
            }

            foreach (LaybackSegment m in laybackSegments.Where(item => item.IsInRange(station)))
            {
                return m.GetLayback(station);
            }

            return Length.Empty;
        }
    }

    public class LaybackSegment
    {
        public Length StartStation { get; set; }
        public Length EndStation { get; set; }
        public Length StartLayback { get; set; }
        public Length EndLayback { get; set; }

        public bool IsInRange(Length station)
        {
            return RouteHelpers.IsStationBetween(station, StartStation, EndStation) == 0;
        }

        public Length GetLayback(Length station)
        {
            // Open-ended segments with infinite stations carry equal laybacks, so this return
            // keeps them out of the division below.
            if (StartLayback == EndLayback)
            {
                return StartLayback;
            }

            // Start 100, end 200, laybacks 10 and 20, station 150 gives delta 0.5 and layback 15.
            double delta = ((station.Projected2DValue - StartStation.Projected2DValue) / (EndStation.Projected2DValue - StartStation.Projected2DValue));
            return StartLayback + (EndLayback - StartLayback) * delta;
        }
    }
}
