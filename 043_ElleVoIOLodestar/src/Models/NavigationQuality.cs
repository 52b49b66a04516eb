/*
 * Decodes a 50-byte navigation quality record: a 6-byte time followed by eleven 4-byte floats at
 * offsets 6 to 46 (6 + 11 × 4 = 50). These cover the position error ellipse, depth, levelling and
 * heading deviations, and the velocity error terms. The whole input array is also kept on the
 * record.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.Models
{
    public class NavigationQuality : DataSentence
    {
        public NavigationQuality(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // The record must be exactly 50 bytes, ending with the float at 46–49.
            if (count != 50)
                throw new FormatException();

            SystemTime = sysTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            // Horizontal error lengths go through ToProjected2D() and the depth term through
            // ToElevation(); angles and speeds are stored without such conversion.
            PosMajor = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (6))).ToProjected2D();
            PosMinor = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (10))).ToProjected2D();
            DirPMajor = new Angle(BitConverter.ToSingle(buffer, offset + (14)), AngleUnit.Degree);
            StdDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (18))).ToElevation();
            StdLevN = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (22)));
            StdLevE = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (26)));
            StdHeading = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (30)));
            VelMajor = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (34)));
            VelMinor = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (38)));
            DirVMajor = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (42)));
            VelDown = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (46)));
            // The array reference is stored, not copied, and it is the whole buffer rather than
            // only the count bytes from offset. Later writes to that array by the caller are
            // therefore visible through Data.
            Data = buffer;
        }

        public TimeSpan SonSystemTime { get; set; }
        public Length PosMajor { get; set; }
        public Length PosMinor { get; set; }
        public Angle DirPMajor { get; set; }
        public Length StdDepth { get; set; }
        public Angle StdLevN { get; set; }
        public Angle StdLevE { get; set; }
        public Angle StdHeading { get; set; }
        public Speed VelMajor { get; set; }
        public Speed VelMinor { get; set; }
        public Angle DirVMajor { get; set; }
        public Speed VelDown { get; set; }

        public override DataSentenceViewModel ViewModel => new ViewModels.NavigationQualityViewModel(this);
    }
}
