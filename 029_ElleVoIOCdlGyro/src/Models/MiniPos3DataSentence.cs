/*
 * Parses one MiniPos3 binary frame into attitude, velocity, acceleration, rate and latitude values
 * and wraps them as observations. The constructor decodes at offset 0 straight away, so the
 * properties are filled once the object exists; the Get...Observation methods then stamp each
 * value group with the sentence's SystemTime.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.CdlGyro.Models
{
    [DataSentenceDescriptor("MiniPos3")]
    public class MiniPos3DataSentence : DataSentence
    {
        /// <summary>
        /// Start of mp3 messages
        /// </summary>
        public static byte[] StartBytes
        {
            // Returns a new array on every get, so changes a caller makes to it reach no other
            // caller.
            get {return (new byte[] { 0xBD, 0xDB }); } 
        }

        public static int MessageLength
        {
            get { return 100; }
        }

        public MiniPos3DataSentence(TimeSpan systemTime, byte[] buffer)
            : base(systemTime)
        {
            int bufferOffset = 0;
            // Decode reads bytes up to index 71, so a buffer shorter than 72 bytes throws
            // IndexOutOfRangeException.
            Decode(buffer, buffer.Length, bufferOffset);
        }

        public SystemMode SystemMode { get; set; }

        public NavigationMonitor NavigationMonitor { get; set; }

        public Angle Roll { get; set; }

        public Angle Pitch { get; set; }

        public Angle Heading { get; set; }

        public Speed SpeedNorth { get; set; }

        public Speed SpeedEast { get; set; }

        public Speed SpeedDown { get; set; }

        public LinearAcceleration AccX { get; set; }

        public LinearAcceleration AccY { get; set; }

        public LinearAcceleration AccZ { get; set; }

        public AngularVelocity RollRate { get; set; }

        public AngularVelocity PitchRate { get; set; }

        public AngularVelocity HeadingRate { get; set; }

        public Latitude InputLatitude { get; set; }

        public void Decode(byte[] byteArray, int len, int bufferOffset)
        {
            // Bytes 4 and 5 are cast straight to the enums, so a value with no named member is
            // kept as a number rather than rejected.
            SystemMode = (SystemMode)byteArray[4 + bufferOffset];
            NavigationMonitor = (NavigationMonitor)byteArray[5 + bufferOffset];
            // Each 16-bit field is little-endian, low byte first; the short cast makes roll
            // signed, scaled by 180·2^-15 degrees, so raw 0x4000 (16384) gives 16384 × 180 / 32768
            // = 90° and 0xC000 gives -90°.
            Roll = Angle.FromDegrees((short)(((byteArray[20 + bufferOffset] | (byteArray[21 + bufferOffset] << 8)))) * 180 * Math.Pow(2, -15));
            Pitch = Angle.FromDegrees((short)(((byteArray[22 + bufferOffset] | (byteArray[23 + bufferOffset] << 8)))) * 180 * Math.Pow(2, -15));
            // Heading uses ushort instead, so it runs from 0 to just under 360°: raw 0x8000 gives
            // 180°, not -180°.
            Heading = Angle.FromDegrees((ushort)(((byteArray[24 + bufferOffset] | (byteArray[25 + bufferOffset] << 8)))) * 180 * Math.Pow(2, -15));
            // Speeds are signed counts of 2^-10 m/s; raw 1024 is 1 m/s.
            SpeedNorth = Speed.FromMetersPerSecond((short)(((byteArray[26 + bufferOffset] | (byteArray[27 + bufferOffset] << 8)))) * Math.Pow(2, -10));
            SpeedEast = Speed.FromMetersPerSecond((short)(((byteArray[28 + bufferOffset] | (byteArray[29 + bufferOffset] << 8)))) * Math.Pow(2, -10));
            SpeedDown = Speed.FromMetersPerSecond((short)(((byteArray[30 + bufferOffset] | (byteArray[31 + bufferOffset] << 8)))) * Math.Pow(2, -10));
            // AccY is read from bytes 32–33 and AccX from 34–35, with AccX passed through Inverse;
            // all three use 2^-10 m/s² per count.
            AccY = LinearAcceleration.FromMetresPerSecond2((short)(((byteArray[32 + bufferOffset] | (byteArray[33 + bufferOffset] << 8)))) * Math.Pow(2, -10));
            AccX = LinearAcceleration.FromMetresPerSecond2((short)(((byteArray[34 + bufferOffset] | (byteArray[35 + bufferOffset] << 8)))) * Math.Pow(2, -10)).Inverse();
            AccZ = LinearAcceleration.FromMetresPerSecond2((short)(((byteArray[36 + bufferOffset] | (byteArray[37 + bufferOffset] << 8)))) * Math.Pow(2, -10));
            // Rates are signed counts of 2^-13 rad/s; raw 8192 is 1 rad/s.
            RollRate = AngularVelocity.FromRadiansPerSecond((short)(((byteArray[38 + bufferOffset] | (byteArray[39 + bufferOffset] << 8)))) * Math.Pow(2, -13));
            PitchRate = AngularVelocity.FromRadiansPerSecond((short)(((byteArray[40 + bufferOffset] | (byteArray[41 + bufferOffset] << 8)))) * Math.Pow(2, -13));
            HeadingRate = AngularVelocity.FromRadiansPerSecond((short)(((byteArray[42 + bufferOffset] | (byteArray[43 + bufferOffset] << 8)))) * Math.Pow(2, -13));
            // The four bytes combine as a 32-bit int, so the top byte carries the sign; raw
            // 0x40000000 scaled by 2^-31 gives 0.5, and times 180 gives 90°.
            double fLat = (((byteArray[68 + bufferOffset] | (byteArray[69 + bufferOffset] << 8) | (byteArray[70 + bufferOffset] << 16) | (byteArray[71 + bufferOffset] << 24)))) * Math.Pow(2, -31);
            InputLatitude = Latitude.FromDegrees(180 * fLat);
        }

        public HeadingObservation GetHeadingObservation()
        {
            return new HeadingObservation(SystemTime, Heading);
        }

        public PitchRollObservation GetPitchRollObservation()
        {
            return new PitchRollObservation(SystemTime, Pitch, Roll);
        }

        public LinearVelocityObservation GetLinearVelocityObservation()
        {
            // World-frame velocity is given as east, north, then SpeedDown passed through Inverse.
            return new LinearVelocityObservation(SystemTime, ReferenceFrame.World, SpeedEast, SpeedNorth, SpeedDown.Inverse());
        }

        public AngularVelocityObservation GetAngularVelocityObservation()
        {
            // Body-frame rates are passed in pitch, roll, heading order.
            return new AngularVelocityObservation(SystemTime, ReferenceFrame.Body, PitchRate, RollRate, HeadingRate);
        }

        public LinearAccelerationObservation GetLinearAccelerationObservation()
        {
            return new LinearAccelerationObservation(SystemTime, ReferenceFrame.Body, AccX, AccY, AccZ);
        }
    }
}
