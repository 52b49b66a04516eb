/*
 * Wraps a predicate that marks points to drop: Filter lazily yields only the points for which it
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Surface.SqlSurface.Models
{
    internal class Point3DFilter
    {
        private Func<Point3D, bool> filter;

        public Point3DFilter(Func<Point3D, bool> filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException();
            }

            this.filter = filter;
        }

        public IEnumerable<Point3D> Filter(IEnumerable<Point3D> points)
        {
            foreach (var point in points)
            {
                // Runs during enumeration, so the predicate is called again each time the result
                // is enumerated.
                if (!filter(point))
                {
                    yield return point;
                }
            }
        }
    }
}
