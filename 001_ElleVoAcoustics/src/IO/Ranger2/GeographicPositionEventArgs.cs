/*
 * Carries a single GeographicPosition as event data. A position converts implicitly into these
 * args and comes back out through an explicit cast. Casting a null args reference throws
 * NullReferenceException, because the operator reads Position directly.
 */
namespace ElleVo.Acoustics.IO.Ranger2
{
    using System;

    public class GeographicPositionEventArgs : EventArgs
    {
        public static implicit operator GeographicPositionEventArgs(GeographicPosition value)
        {
            return new GeographicPositionEventArgs(value);
        }

        public static explicit operator GeographicPosition(GeographicPositionEventArgs e)
        {
            return e.Position;
        }

        public GeographicPositionEventArgs(GeographicPosition value)
        {
            Position = value;
        }

        public GeographicPosition Position { get; private set; }        
    }
}
