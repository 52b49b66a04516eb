// Stand-in for BruTile: Utilities, picking the schema level for a map resolution.
using System;
using System.Collections.Generic;

namespace BruTile
{
    public static class Utilities
    {
        /// <summary>
        /// The level whose units per pixel is nearest to the given one on a logarithmic scale
        /// (that is, in zoom steps); below the finest level the finest is returned, above the
        /// coarsest the coarsest.
        /// </summary>
        public static int GetNearestLevel(IDictionary<int, Resolution> resolutions, double unitsPerPixel)
        {
            if (resolutions == null || resolutions.Count == 0)
                throw new ArgumentException("No tile resolutions.", nameof(resolutions));

            int bestLevel = 0;
            double bestDistance = double.MaxValue;
            bool first = true;
            foreach (KeyValuePair<int, Resolution> pair in resolutions)
            {
                double distance = unitsPerPixel > 0 && pair.Value.UnitsPerPixel > 0
                    ? Math.Abs(Math.Log(pair.Value.UnitsPerPixel / unitsPerPixel))
                    : Math.Abs(pair.Value.UnitsPerPixel - unitsPerPixel);
                if (first || distance < bestDistance)
                {
                    bestLevel = pair.Key;
                    bestDistance = distance;
                    first = false;
                }
            }
            return bestLevel;
        }
    }
}
