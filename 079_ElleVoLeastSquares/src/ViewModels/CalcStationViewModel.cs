/*
 * Read-only wrapper that exposes a CalcStation's original coordinates, deltas, current
 * coordinates, input and computed sigmas, and calculate flags for binding. Every getter reads the
 * wrapped station at the moment it is called, so values are always current. No change notification
 * is raised, so a bound view refreshes only when it reads the values again.
 */
using ElleVo.Common.Units;
using ElleVo.LeastSquares.Models;

namespace ElleVo.LeastSquares.ViewModels
{
    public class CalcStationViewModel
    {
        private CalcStation station;

        /// <summary>
        /// The same station object is kept for the wrapper's lifetime; no property can replace it.
        /// </summary>
        public CalcStationViewModel(CalcStation station)
        {
            this.station = station;
        }

        public Length OriginalX => station.OriginalX;

        public Length OriginalY => station.OriginalY;

        public Length OriginalZ => station.OriginalZ;

        public Length DeltaX => station.DeltaX;

        public Length DeltaY => station.DeltaY;

        public Length DeltaZ => station.DeltaZ;

        public Length X => station.X;

        public Length Y => station.Y;

        public Length Z => station.Z;

        public Length SigmaInputX => station.SigmaInputX;

        public Length SigmaInputY => station.SigmaInputY;

        public Length SigmaInputZ => station.SigmaInputZ;

        public Length SigmaCalcX => station.SigmaCalcX;

        public Length SigmaCalcY => station.SigmaCalcY;

        public Length SigmaCalcZ => station.SigmaCalcZ;

        public bool CalculateX => station.CalculateX;

        public bool CalculateY => station.CalculateY;

        public bool CalculateZ => station.CalculateZ;
    }
}
