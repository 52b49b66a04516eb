/*
 * Parses a fixed 25-byte binary motion packet that carries a one-byte additive checksum. Create
 * checks the length and start byte, verifies the checksum, then reads nine signed 16-bit fields
 * and an unsigned heading. Each is scaled into roll, pitch, heave, angular rates, linear
 * accelerations or heading. Unlike the 21-byte format, no gravity is removed: the corrected
 * accelerations are copied from the raw ones.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Tss.DataSentences
{
    public class Bmt2DataSentence : RemoteMotionDataSentence
    {
        public const int BmtMessageLength = 25;
        public const byte Bmt2StartOfPacket = 126; // ~

        private const double AttitudeConverter = 0.00274658203125;
        private const double HeaveConverter = 0.00152587890625;
        private const double AttitudeRateConverter = 0.000457763671875;
        private const double LinearAccelerationConverter = 0.0003814697265625;
        private const double HeadingConverter = 0.0054931640625;

        public static RemoteMotionDataSentence Create(TimeSpan systemTime, byte[] data, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem)
        {
            // Only the length and start byte are checked here; there is no end-byte test, and
            // integrity rests on the checksum below.
            if (data.Length != BmtMessageLength || data[0] != Bmt2StartOfPacket)
            {
                throw new ArgumentException("Invalid BMT2 message");
            }

            // Bytes 0 through 22 are summed into a byte, so the total wraps modulo 256. Byte 23 is
            // left out, and the result is compared with the last byte, index 24. For example,
            // bytes summing to 300 must end with 44.
            byte calculatedChecksum = 0;
            for (int i = 0; i < (data.Length - 2); i++)
            {
                calculatedChecksum += data[i];
            }

            if (data[data.Length - 1] != calculatedChecksum)
            {
                throw new ArgumentException("Invalid BMT2 checksum");
            }

            var dataSentence = new Bmt2DataSentence(systemTime, bodyCoordinateSystem, heaveCoordinateSystem)
            {
                PublishAverages = false,
                Data = data,
            };

            // Values begin at index 2, so index 1 is covered by the checksum but not decoded. Nine
            // signed pairs fill indices 2 to 19, and the heading takes 20 and 21. Byte order
            // follows the host, as with BitConverter everywhere here.
            int i2 = 2;
            short rollHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.Roll = Angle.FromDegrees(rollHex * AttitudeConverter);
            i2 = i2 + 2;
            short pitchHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.Pitch = Angle.FromDegrees(pitchHex * AttitudeConverter);
            i2 = i2 + 2;
            short heaveHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.Heave = Length.FromMetres(heaveHex * HeaveConverter);
            i2 = i2 + 2;
            short angularRateXHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.AngularRateX = AngularVelocity.FromDegreesPerSecond(angularRateXHex * AttitudeRateConverter);
            i2 = i2 + 2;
            short angularRateYHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.AngularRateY = AngularVelocity.FromDegreesPerSecond(angularRateYHex * AttitudeRateConverter);
            i2 = i2 + 2;
            short angularRateZHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.AngularRateZ = AngularVelocity.FromDegreesPerSecond(angularRateZHex * AttitudeRateConverter);
            i2 = i2 + 2;
            short linAccXHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.LinearAccelerationX = LinearAcceleration.FromMetresPerSecond2(linAccXHex * LinearAccelerationConverter);
            i2 = i2 + 2;
            short linAccYHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.LinearAccelerationY = LinearAcceleration.FromMetresPerSecond2(linAccYHex * LinearAccelerationConverter);
            i2 = i2 + 2;
            short linAccZHex = BitConverter.ToInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.LinearAccelerationZ = LinearAcceleration.FromMetresPerSecond2(linAccZHex * LinearAccelerationConverter);
            i2 = i2 + 2;
            // Heading is read as unsigned so it is never negative: raw 32768 gives exactly 180
            // degrees, and the maximum, 65535, gives about 359.99 degrees.
            ushort headingHex = BitConverter.ToUInt16(new[] { data[i2], data[i2 + 1] }, 0);
            dataSentence.Heading = Angle.FromDegrees(headingHex * HeadingConverter);
            // The corrected accelerations are set equal to the raw ones, with no gravity
            // compensation for this format.
            dataSentence.CorrectedLinearAccelerationX = dataSentence.LinearAccelerationX;
            dataSentence.CorrectedLinearAccelerationY = dataSentence.LinearAccelerationY;
            dataSentence.CorrectedLinearAccelerationZ = dataSentence.LinearAccelerationZ;

            return dataSentence;
        }

        public Bmt2DataSentence(TimeSpan systemTime, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem) : base(systemTime, bodyCoordinateSystem, heaveCoordinateSystem)
        {
        }

        public override DataSentenceViewModel ViewModel => new Bmt2DataSentenceViewModel(this);
    }
}
