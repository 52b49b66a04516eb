/*
 * Carries a list of GridPosition values as event data, with an implicit conversion from the list
 * and an explicit cast back. The list is stored as passed, so a null list gives a null Positions.
 */
namespace ElleVo.Acoustics.IO.Ranger2
{
    using System;
    using System.Collections.Generic;

    public class GridPositionsEventArgs : EventArgs
    {
        public static implicit operator GridPositionsEventArgs(List<GridPosition> value)
        {
            return new GridPositionsEventArgs(value);
        }

        public static explicit operator List<GridPosition>(GridPositionsEventArgs e)
        {
            return e.Positions;
        }

        public GridPositionsEventArgs(List<GridPosition> value)
        {
            Positions = value;
        }

        public List<GridPosition> Positions { get; private set; }
    }
}
