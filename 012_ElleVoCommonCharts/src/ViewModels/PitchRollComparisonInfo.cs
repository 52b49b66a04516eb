/*
 * Turns one pitch/roll pair into a polar point for the comparison charts. Tilt magnitude (clamped
 * to 0..maxValue) is the radius, and tilt azimuth is the angle. Heading, offsets, height, name and
 * PriorityIndex are stored alongside for display.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PitchRollComparisonInfo : IPitchRollComparisonInfo
    {
        public PitchRollComparisonInfo(Angle pitch, Angle roll, Angle heading, double maxValue, Length dX, Length dY, Length dZ, Length height, int priorityIndex, string name)
        {
            Pitch = pitch;
            Roll = roll;
            Heading = heading;
            this.maxValue = maxValue.Clamp(1, 90);

            SetTiltAndAz(pitch, roll);

            DX = dX;
            DY = dY;
            DZ = dZ;
            Height = height;
            PriorityIndex = priorityIndex;
            Name = name;
        }

        public string Name { get; set; }

        private double maxValue { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public Angle Heading { get; set; }

        public Length DX { get; set; }
        public Length DY { get; set; }
        public Length DZ { get; set; }

        public Length Height { get; set; }

        private Angle TiltAzimuth { get; set; }
        private Angle Tilt { get; set; }

        /// <summary>
        /// Projects the tilted axis onto a plane: x = tan(roll), y = -tan(pitch), tilt = atan of
        /// their length. For example, roll 45° and pitch 0 give tilt 45°. Roll 45° and pitch 45°
        /// give √2 ≈ 1.414 and a tilt of about 54.7°.
        /// </summary>
        public void SetTiltAndAz(Angle pitch, Angle roll)
        {
            double yt = -Math.Tan(pitch.Radians);
            double xt = Math.Tan(roll.Radians);

            TiltAzimuth = Angle.Bearing(Length.FromMetres(xt), Length.FromMetres(yt));

            double total = Math.Sqrt(Math.Pow(xt, 2) + Math.Pow(yt, 2));

            Tilt = Angle.FromRadians(Math.Atan(total));
        }

        public double RangeValue
        {
            get => Tilt.DecimalDegrees.Clamp(0, maxValue);
        }

        public double BearingValue
        {
            get => TiltAzimuth.DecimalDegrees;
        }

        public int PriorityIndex { get; set; }
    }
}
