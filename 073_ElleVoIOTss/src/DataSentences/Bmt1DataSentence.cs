/*
 * Parses a fixed 21-byte binary motion packet into a RemoteMotionDataSentence. Create first checks
 * the length and the two framing bytes. It then reads nine signed 16-bit fields in a fixed order
 * and scales each raw count into roll, pitch, heave, three angular rates and three linear
 * accelerations. Finally it removes the gravity component implied by the decoded roll and pitch to
 * fill the corrected accelerations. A new view model is built on every ViewModel read.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Tss.DataSentences
{
    public class Bmt1DataSentence : RemoteMotionDataSentence
    {
        public const int BmtMessageLength = 21;
        public const byte Bmt1StartOfPacket = 126; // ~
        public const byte Bmt1EndOfPacket = 79;    // O

        /// <summary>
        /// These are scale factors from raw signed counts to engineering units. For example, a raw
        /// roll of 1000 becomes 1000 × 0.00091552734375 = 0.91552734375 degrees.
        /// </summary>
        private const double AttitudeConverter = 0.000915527343750;
        private const double HeaveConverter = 0.001525878906250;
        private const double AttitudeRateConverter = 0.003051757812500;
        private const double LinearAcclerationConverter = 0.000610351562500;

        public static RemoteMotionDataSentence Create(TimeSpan systemTime, byte[] data, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem)
        {
            // Anything that is not exactly 21 bytes framed by the start and end bytes is rejected.
            // The length test runs first, so the read at index 20 cannot go out of range. An empty
            // array also fails on length before data[0] is touched.
            if (data.Length != BmtMessageLength || data[0] != Bmt1StartOfPacket || data[20] != Bmt1EndOfPacket)
            {
                throw new ArgumentException("Invalid BMT1 message");
            }

            var dataSentence = new Bmt1DataSentence(systemTime, bodyCoordinateSystem, heaveCoordinateSystem)
            {
                PublishAverages = false,
                Data = data,
            };

            // Fields start after the start byte at index 1 and take two bytes each, so the nine
            // values cover indices 1 to 18 and index 19 is never read. BitConverter uses the host
            // byte order, so on little-endian machines the first byte of each pair is the low
            // byte.
            int i = 1;
            short rollHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.Roll = Angle.FromDegrees(rollHex * AttitudeConverter);
            i = i + 2;
            short pitchHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.Pitch = Angle.FromDegrees(pitchHex * AttitudeConverter);
            i = i + 2;
            short heaveHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.Heave = Length.FromMetres(heaveHex * HeaveConverter);
            i = i + 2;
            short angularRateXHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.AngularRateX = AngularVelocity.FromDegreesPerSecond(angularRateXHex * AttitudeRateConverter);
            i = i + 2;
            short angularRateYHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.AngularRateY = AngularVelocity.FromDegreesPerSecond(angularRateYHex * AttitudeRateConverter);
            i = i + 2;
            short angularRateZHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.AngularRateZ = AngularVelocity.FromDegreesPerSecond(angularRateZHex * AttitudeRateConverter);
            i = i + 2;
            short linAccXHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.LinearAccelerationX = LinearAcceleration.FromMetresPerSecond2(linAccXHex * LinearAcclerationConverter);
            i = i + 2;
            short linAccYHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.LinearAccelerationY = LinearAcceleration.FromMetresPerSecond2(linAccYHex * LinearAcclerationConverter);
            i = i + 2;
            short linAccZHex = BitConverter.ToInt16(new[] { data[i], data[i + 1] }, 0);
            dataSentence.LinearAccelerationZ = LinearAcceleration.FromMetresPerSecond2(linAccZHex * LinearAcclerationConverter);

            // The world gravity vector is rotated with Angle.Empty, the inverted pitch and the
            // inverted roll to get gravity in the sensor frame, and subtracting it leaves
            // motion-only acceleration. The X correction uses gravity.Y and the Y correction uses
            // the inverted gravity.X, so two axes are swapped and one sign is flipped relative to
            // the rotated vector.
            var gravity = LinearAcceleration3D.LinearAccelGravityWorld.Rotate3D(Angle.Empty, dataSentence.Pitch.Inverse(), dataSentence.Roll.Inverse());
            dataSentence.CorrectedLinearAccelerationX = dataSentence.LinearAccelerationX - gravity.Y;
            dataSentence.CorrectedLinearAccelerationY = dataSentence.LinearAccelerationY - gravity.X.Inverse();
            dataSentence.CorrectedLinearAccelerationZ = dataSentence.LinearAccelerationZ - gravity.Z;

            return dataSentence;
        }

        public Bmt1DataSentence(TimeSpan systemTime, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem) : base(systemTime, bodyCoordinateSystem, heaveCoordinateSystem)
        {
        }

        public override DataSentenceViewModel ViewModel => new Bmt1DataSentenceViewModel(this);
    }
}
