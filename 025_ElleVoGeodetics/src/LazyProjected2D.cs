/*
 * Holds a projected coordinate and converts it to geographic only when first asked, repeating that
 * lazily after each new projected value.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics
{
    public class LazyProjected2D
    {
        public static LazyProjected2D CreateInvalid()
        {
            return Create(Projected2D.Invalid);
        }

        public static LazyProjected2D Create(Projected2D value)
        {
            return new LazyProjected2D(value);
        }

        public LazyProjected2D(Projected2D initialValue)
        {
            Projected2D = initialValue;
        }

        /// <summary>
        /// Lets a Projected2D be passed wherever a LazyProjected2D is expected.
        /// </summary>
        public static implicit operator LazyProjected2D(Projected2D value)
        {
            return Create(value);
        }

        private Projected2D projected2D;

        public Projected2D Projected2D
        {
            get => projected2D;
            set
            {
                projected2D = value;
                // Each assignment replaces the Lazy, so any cached geographic value is dropped and
                // recomputed from the new projected value on next access.
                lazyGeographic2D = new Lazy<Geographic2D>(() =>
                        projected2D.ToGeographic2D());
            }
        }

        private Lazy<Geographic2D> lazyGeographic2D;
        public Geographic2D Geographic2D => lazyGeographic2D.Value;
    }
}
