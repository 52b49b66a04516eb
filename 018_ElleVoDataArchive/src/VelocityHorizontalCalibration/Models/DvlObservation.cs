/*
 * Converts one horizontal velocity observation into north and east speed components with matching
 * sigmas. The constructor copies the time and the X/Y speeds, uses a default sigma wherever the
 * source sigma is not valid, and normalises the grid heading. Vessel-frame input with an empty
 * gross misalignment maps straight across, Y to north and X to east; all other input goes through
 * Rotator.Rotate. The displacement properties are not set here and keep their defaults until
 * something assigns them, and DvlPositionObservation later reads them.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Models
{
    public class DvlObservation
    {
        public DvlObservation(VelocityHorizontalObservation velocityObs, Angle gridHeading, Angle grossMisalignment)
        {
            UtcTime = velocityObs.UtcTime;
            VelocityX = velocityObs.VelocityX;
            VelocityY = velocityObs.VelocityY;

            SigmaVelocityX = velocityObs.SigmaVelocityX.IsValid
                ? velocityObs.SigmaVelocityX
                : DefaultSigmaSpeed;

            SigmaVelocityY = velocityObs.SigmaVelocityY.IsValid
                ? velocityObs.SigmaVelocityY
                : DefaultSigmaSpeed;

            Heading = gridHeading.NormalizePositive();

            if (velocityObs.ReferenceFrame == ReferenceFrame.Vessel && grossMisalignment.IsEmpty)
            {
                VelocityN = VelocityY;
                VelocityE = VelocityX;

                SigmaVelocityN = SigmaVelocityY;
                SigmaVelocityE = SigmaVelocityX;

            }
            else
            {
                double ve = 0;
                double vn = 0;

                double se = 0;
                double sn = 0;

                double heading = Heading.DecimalDegrees;
                // For Vessel-frame input the heading is dropped, so only the misalignment rotates
                // the vector. A misalignment of 2° gives a rotation angle of -2°. Any other frame
                // with heading 90° and an empty misalignment gives -90°.
                if (velocityObs.ReferenceFrame == ReferenceFrame.Vessel)
                {
                    heading = 0;
                }

                Rotator.Rotate(VelocityX.MetresPerSecond,
                    VelocityY.MetresPerSecond,
                    -heading - grossMisalignment.DecimalDegrees,
                    out ve, out vn);

                VelocityE = Speed.FromMetersPerSecond(ve);
                VelocityN = Speed.FromMetersPerSecond(vn);

                // The sigmas go through the same call and the same angle as the velocities.
                Rotator.Rotate(SigmaVelocityX.MetresPerSecond,
                    SigmaVelocityY.MetresPerSecond,
                    -heading - grossMisalignment.DecimalDegrees,
                    out se, out sn);

                SigmaVelocityE = Speed.FromMetersPerSecond(se);
                SigmaVelocityN = Speed.FromMetersPerSecond(sn);
            }
        }

        public DateTime UtcTime { get; set; }

        public Speed VelocityX { get; set; }

        public Speed VelocityY { get; set; }

        public Speed SigmaVelocityX { get; set; }

        public Speed SigmaVelocityY { get; set; }

        public Angle Heading { get; set; }

        public Angle SigmaHeading { get; set; }

        public Speed VelocityN { get; set; }

        public Speed VelocityE { get; set; }

        public Speed SigmaVelocityN { get; set; }

        public Speed SigmaVelocityE { get; set; }

        public Length DisplacementE { get; set; }

        public Length DisplacementN { get; set; }

        public Length SigmaDisplacementE { get; set; }

        public Length SigmaDisplacementN { get; set; }

        /// <summary>
        /// As an instance field initialiser it is assigned before the constructor body runs, so it
        /// is already 0.01 m/s when the sigma fallbacks above read it.
        /// </summary>
        private readonly Speed DefaultSigmaSpeed = Speed.FromMetersPerSecond(0.01);

    }
}
