/*
 * Carries a list of GeographicPosition values as event data. A bare list converts implicitly into
 * the args, and the explicit cast returns the stored list. Because the list is held by reference,
 * changes made after the event is raised are visible to handlers.
 */
namespace ElleVo.Acoustics.IO.Ranger2
{
    using System;
    using System.Collections.Generic;

    public class GeographicPositionsEventArgs : EventArgs
    {
        public static implicit operator GeographicPositionsEventArgs(List<GeographicPosition> value)
        {
            return new GeographicPositionsEventArgs(value);
        }

        public static explicit operator List<GeographicPosition>(GeographicPositionsEventArgs e)
        {
            return e.Positions;
        }

        public GeographicPositionsEventArgs(List<GeographicPosition> value)
        {
            Positions = value;
        }

        public List<GeographicPosition> Positions { get; private set; } 
    }
}
