/*
 * Converts points between map space and real-world space, where map Y is the negated real Y, and
 * builds projected and geographic conversions on top of that flip. Instances also carry a window
 * rectangle and raise a Changed event for listeners.
 */
using ElleVo.Geodetics.Extensions;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using System;

namespace ElleVo.Maps3D
{

    public class Projection
    {
        public Projection()
        {
        }

        public event EventHandler<EventArgs> Changed;
        internal void NotifyChanged()
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // concurrently from turning the call into a null invocation.
            var changed = Changed;
            if (changed != null)
            {
                // Any exception thrown by a handler is caught and discarded, so NotifyChanged
                // never throws to its caller.
                try
                {
                    changed(this, EventArgs.Empty);
                }
                catch { ;}
            }
        }

        /// <summary>
        /// Only Y is negated; for example real (100, 200) becomes map (100, -200).
        /// </summary>
        public static Point RealToMap(Point real)
        {
            return new Point(real.X, -real.Y);
        }
        /// <summary>
        /// Same flip as RealToMap; negating twice restores the input, so the two are inverses.
        /// </summary>
        public static Point MapToReal(Point real)
        {
            return new Point(real.X, -real.Y);
        }


        public static Point ProjectToMap(Geographic2D geographic)
        {
            return (Projection.RealToMap(geographic.ToPoint()));
        }

        public static Point ProjectToMap(Projected2D projected)
        {
            return Projection.RealToMap(projected.ToPoint());
        }

        public static Projected2D UnprojectProjected2DFromMap(Point cartesian)
        {
            return MapToReal(cartesian).ToProjected2D();
        }

        public static Geographic2D UnprojectGeographic2DFromMap(Point cartesian)
        {
            return MapToReal(cartesian).ToProjected2D().ToGeographic2D();
        }

        public static Point UnprojectGeographicFromMap(Point cartesian)
        {
            var p = MapToReal(cartesian);
            // GridToGeo takes Y before X and yields latitude then longitude; the result puts
            // longitude in X and latitude in Y.
            Geodesy.Instance.Working.GridToGeo(p.Y, p.X, out double lat, out double lon);
            return new Point(lon, lat);
        }
        internal Rect WindowRect
        {
            get;
            set;
        }
    }
}
