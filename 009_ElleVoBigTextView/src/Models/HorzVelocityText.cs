/*
 * Turns east and north speed components into a horizontal velocity display. It shows the
 * components themselves, speed over ground as their vector magnitude, and course made good as an
 * azimuth group. Course is computed with Angle.Bearing from the components and handed to that
 * group together with the convergence, which then derives the grid bearing and convergence
 * children.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.BigTextView.Models
{
    public class HorzVelocityText : TextItem
    {
        private readonly TextItem<Speed> speedNorthText;
        private readonly TextItem<Speed> speedEastText;
        private readonly TextItem<Speed> speedOverGroundText;
        private readonly AzimuthText courseMadeGoodText;

        public HorzVelocityText(IUniqueName item) : base(item)
        {
            speedOverGroundText = new TextItem<Speed>(UniqueName.CreateForNamespace(item.Id, "SOG"), o => o.ToSpeedDisplayString());
            speedEastText = new TextItem<Speed>(UniqueName.CreateForNamespace(item.Id, "Speed East"), o => o.ToSpeedDisplayString());
            speedNorthText = new TextItem<Speed>(UniqueName.CreateForNamespace(item.Id, "Speed North"), o => o.ToSpeedDisplayString());
            // Course made good reuses the azimuth group, so it nests its own azimuth, bearing,
            // sigma and convergence children.
            courseMadeGoodText = new AzimuthText(UniqueName.CreateForNamespace(item.Id, "CMG"));

            AddItem(speedOverGroundText);
            AddItem(speedEastText);
            AddItem(speedNorthText);
            AddItem(courseMadeGoodText);
        }

        public void UpdateData(TimeSpan systemTime, Speed speedEast, Speed speedNorth, Angle convergence)
        {
            speedEastText.UpdateData(systemTime, speedEast);
            speedNorthText.UpdateData(systemTime, speedNorth);
            speedOverGroundText.UpdateData(systemTime, GetSpeedOverGround(speedEast, speedNorth));
            courseMadeGoodText.UpdateData(systemTime, Angle.Bearing(speedEast, speedNorth), convergence);
        }

        /// <summary>
        /// Returns the magnitude of the two components, so 3 m/s east and 4 m/s north give 5 m/s.
        /// If either component is invalid the result is Speed.Invalid rather than a partial value.
        /// </summary>
        private static Speed GetSpeedOverGround(Speed speedX, Speed speedY)
        {
            if (speedX.IsValid && speedY.IsValid)
            {
                var x = speedX.MetresPerSecond;
                var y = speedY.MetresPerSecond;
                return Speed.FromMetersPerSecond(Math.Sqrt(x * x + y * y));
            }
            return Speed.Invalid;
        }
    }
}
