/*
 * Applies a stored point mapping to each point of a sequence, lazily and in order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Surface.SqlSurface.Models
{
    internal class Point3DTransform
    {
        private Func<Point3D, Point3D> transform;

        public Point3DTransform(Func<Point3D, Point3D> transform)
        {
            if (transform == null)
            {
                throw new ArgumentNullException();
            }

            this.transform = transform;
        }
        
        public IEnumerable<Point3D> Transform(IEnumerable<Point3D> points)
        {
            foreach (var point in points)
            {
                // The mapping runs only as the result is enumerated, once per point for each
                // enumeration.
                yield return transform(point);
            }
        }
    }
}
