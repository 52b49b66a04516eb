/*
 * Decodes a fixed 92-byte OPVT payload into typed values. The MruOpvt constructor reads the fields
 * in order with a little-endian BinaryReader. It scales raw integers by fixed divisors or by
 * ranges taken from OpvtConfig. The config's vertical position type decides whether one shared
 * field is altitude or heave. Two packed status bytes are split into bit fields by GnssInfo1 and
 * GnssInfo2, using the IsBitSet helper.
 */
using System;
using System.IO;
using System.Text;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal static class ByteExtensions
    {
        public static bool IsBitSet(this byte b, int pos)
        {
            // Bit 0 is the least significant; in 0x35, bits 0, 2, 4 and 5 are set.
            return (b & (1 << pos)) != 0;
        }
    }

    internal class GnssInfo1
    {
        public static GnssInfo1 Create(byte value)
        {
            // The low nibble is the PositionType and the high nibble the
            // PsuedoRangeIonoCorrection; 0x21 gives PositionType 1 and PsuedoRangeIonoCorrection
            // 2.
            return new GnssInfo1
            {
                PositionType = (PositionType)(value & 0x0F),
                PsuedoRangeIonoCorrection = (PsuedoRangeIonoCorrection)((value & 0xF0) >> 4),
            };

        }
        public PositionType PositionType { get; private set; }

        public PsuedoRangeIonoCorrection PsuedoRangeIonoCorrection { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(PositionType.ToString());
            sb.AppendLine(PsuedoRangeIonoCorrection.ToString());
            return sb.ToString();
        }
    }

    internal class GnssInfo2
    {
        public static GnssInfo2 Create(byte value)
        {
            // Bits 0–1 hold the solution status, bits 2–3 the time status, and bits 4–7 one flag
            // per constellation. For 0x35 that gives solution status 1, time status 1, and GPS and
            // GLONASS in use.
            return new GnssInfo2
            {
                SolutionStatus = (SolutionStatus)(value & 0x03),
                GpsReferenceTimeStatus = (GpsReferenceTimeStatus)((value & 0x0C) >> 2),
                GPSGNSSSignalIsUsed = value.IsBitSet(4),
                GLONASSGNSSSignalIsUsed = value.IsBitSet(5),
                GalileoGNSSSignalIsUsed = value.IsBitSet(6),
                BeidDouGNSSSignalIsUsed = value.IsBitSet(7),
            };

        }
        public SolutionStatus SolutionStatus { get; private set; }

        public GpsReferenceTimeStatus GpsReferenceTimeStatus { get; private set; }

        public bool GPSGNSSSignalIsUsed { get; private set; }

        public bool GLONASSGNSSSignalIsUsed { get; private set; }

        public bool GalileoGNSSSignalIsUsed { get; private set; }

        public bool BeidDouGNSSSignalIsUsed { get; private set; }

        /// <summary>
        /// Lists the two statuses, then one line for each constellation whose flag is set.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(SolutionStatus.ToString());
            sb.AppendLine(GpsReferenceTimeStatus.ToString());
            if (GPSGNSSSignalIsUsed)
                sb.AppendLine("GPS");
            if (GLONASSGNSSSignalIsUsed)
                sb.AppendLine("GLONASS");
            if (GalileoGNSSSignalIsUsed)
                sb.AppendLine("Galileo");
            if (BeidDouGNSSSignalIsUsed)
                sb.AppendLine("BeidDou");
            return sb.ToString();
        }

    }

    internal class MruOpvt : DataSentence, IMessageUtc
    {
        /// <summary>
        /// Gravity in m/s², used to turn accelerometer readings in g into metres per second
        /// squared.
        /// </summary>
        const double g = 9.8106;
        public MruOpvt(TimeSpan sysTime, byte[] buffer, int offset, int count, OpvtConfig config)
        {
            // The length must equal the 92 bytes that the reads below consume; any other count
            // throws FormatException before any field is set.
            if (count != 92)
                throw new FormatException();
            SystemTime = sysTime;
            using (var stream = new MemoryStream(buffer, offset, count))
            {
                using (var reader = new BinaryReader(stream))
                {
                // Angles arrive in hundredths of a degree, so a raw heading of 18000 is 180.00°.
                // Heading is unsigned; pitch and roll are signed.
                Heading = Angle.FromDegrees(reader.ReadUInt16()/100.0);
                Pitch = Angle.FromDegrees(reader.ReadInt16()/100.0);
                Roll = Angle.FromDegrees(reader.ReadInt16()/100.0);

                // The raw count is divided by the configured gyro range; with a range of 50, a raw
                // 250 gives 5 °/s.
                GyroX = AngularVelocity.FromDegreesPerSecond(reader.ReadInt16() / (double)config.GyroRange);
                GyroY = AngularVelocity.FromDegreesPerSecond(reader.ReadInt16() / (double)config.GyroRange);
                GyroZ = AngularVelocity.FromDegreesPerSecond(reader.ReadInt16() / (double)config.GyroRange);

                // The raw count is divided by the configured range to give g, then scaled by g.
                AccX = LinearAcceleration.FromMetresPerSecond2(reader.ReadInt16() * g / config.AccelerometerRange);
                // For each axis, a range of 4000 and a raw 2000 give 0.5 g, which is 4.9053 m/s².
                AccY = LinearAcceleration.FromMetresPerSecond2(reader.ReadInt16() * g / config.AccelerometerRange);
                AccZ = LinearAcceleration.FromMetresPerSecond2(reader.ReadInt16() * g / config.AccelerometerRange);

                // Magnetometer counts are multiplied by 10 and kept as plain doubles, with no unit
                // type attached.
                MagX = reader.ReadInt16() * 10.0;
                MagY = reader.ReadInt16() * 10.0;
                MagZ = reader.ReadInt16() * 10.0;

                UnitStatus = (UnitStatus)reader.ReadUInt16();
                SupplyVoltage = reader.ReadUInt16()/100.0;
                Temperature = Temperature.FromCelcius(reader.ReadInt16()/10.0);
                


                // Positions are in units of 1e-7 degree: a raw 515000000 is 51.5°.
                Latitude = Latitude.FromDegrees(reader.ReadInt32()/10000000.0);
                Longitude = Longitude.FromDegrees(reader.ReadInt32()/10000000.0);

                var heaveAlt = reader.ReadInt32();

                // The shared 32-bit field is either altitude in centimetres or heave divided by
                // HeaveRange, as the config selects. The other quantity is set to Length.Invalid,
                // and any other setting throws.
                switch (config.VerticalPositionType)
                {
                    case VerticalPositionType.Altitude:
                        Altitude = Length.FromMetres(heaveAlt/100.0);
                        Heave =Length.Invalid;
                        break;
                    case VerticalPositionType.Heave:
                        Heave = Length.FromMetres((double) heaveAlt/config.HeaveRange);
                        Altitude = Length.Invalid;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                // Speeds are in centimetres per second: a raw 250 is 2.5 m/s.
                EastSpeed = Speed.FromMetersPerSecond(reader.ReadInt32()/100.0);
                NorthSpeed = Speed.FromMetersPerSecond(reader.ReadInt32()/100.0);
                VerticalSpeed = Speed.FromMetersPerSecond(reader.ReadInt32()/100.0);


                LatitudeGnss = Latitude.FromDegrees(reader.ReadInt32()/10000000.0);
                LongitudeGnss = Longitude.FromDegrees(reader.ReadInt32()/10000000.0);
                AltitudeGnss = Length.FromMetres(reader.ReadInt32()/100.0);
                HorizontalSpeedGnss = Speed.FromMetersPerSecond(reader.ReadInt32()/100.0);
                TrackOverGroundGnss = Angle.FromDegrees(reader.ReadUInt16()/100.0);
                VerticalSpeedGnss = Speed.FromMetersPerSecond(reader.ReadInt32()/100.0);
                GpsTimeOfWeek = TimeSpan.FromMilliseconds(reader.ReadUInt32());
                // The UTC time of day is the week time minus the leap seconds, modulo one day.
                // With L leap seconds, 90,000 s into the week gives 3,600 − L s. A week time below
                // L gives a negative result, because % keeps the sign of the dividend.
                var gpsTimeOfDayAsUtc = TimeSpan.FromSeconds((GpsTimeOfWeek.TotalSeconds - GpsTime.LeapSeconds) % 86400);

                MessageUtc = TimeController.UtcDateTimeFromUtcTimeOfDay(gpsTimeOfDayAsUtc);

                GnssInfo1 = GnssInfo1.Create(reader.ReadByte());
                GnssInfo2 = GnssInfo2.Create(reader.ReadByte());
                NumSatellites = reader.ReadByte();
                // Each latency is one byte in milliseconds, so it ranges from 0 to 255 ms.
                PositionLatency = TimeSpan.FromMilliseconds(reader.ReadByte());
                VelocityLatency = TimeSpan.FromMilliseconds(reader.ReadByte());
                // Pressure counts are in units of 2 Pa: a raw 50000 is 100000 Pa.
                PBar = Pressure.FromPascals(reader.ReadUInt16() * 2.0);

                HBar = Length.FromMetres(reader.ReadInt32()/100.0);
                // Any non-zero final byte reads as true.
                NewGps = reader.ReadBoolean();
                }
            }
        }
        public Angle Heading { get; private set; }
        public Angle Pitch { get; private set; }
        public Angle Roll { get; private set; }
        public AngularVelocity GyroX { get; private set; }
        public AngularVelocity GyroY { get; private set; }

        public AngularVelocity GyroZ { get; private set; }

        public LinearAcceleration AccX { get; private set; }

        public LinearAcceleration AccY { get; private set; }

        public LinearAcceleration AccZ { get; private set; }

        public double MagX { get; private set; }

        public double MagY { get; private set; }

        public double MagZ { get; private set; }

        public UnitStatus UnitStatus { get; }

        public double SupplyVoltage { get; }

        public Temperature Temperature { get; }

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        /// <summary>
        /// For a given config only one of Altitude and Heave holds a value; the other is
        /// Length.Invalid.
        /// </summary>
        public Length Altitude { get; }

        public Length Heave { get; }

        public Speed EastSpeed { get; }

        public Speed NorthSpeed { get; }

        public Speed VerticalSpeed { get; }

        public Latitude LatitudeGnss { get; }

        public Longitude LongitudeGnss { get; }

        public Length AltitudeGnss { get; }

        public Speed HorizontalSpeedGnss { get; }

        public Angle TrackOverGroundGnss { get; }

        public Speed VerticalSpeedGnss { get; }

        public TimeSpan GpsTimeOfWeek { get; }

        public DateTime MessageUtc { get; }

        public GnssInfo1 GnssInfo1 { get; }

        public GnssInfo2 GnssInfo2 { get; }

        public int NumSatellites { get; }

        public TimeSpan PositionLatency { get; }

        public TimeSpan VelocityLatency { get; }

        public Pressure PBar { get; }

        public Length HBar { get; }

        public bool NewGps { get; }


        /// <summary>
        /// A new view model is built each time this property is read.
        /// </summary>
        public override DataSentenceViewModel ViewModel =>new OpvtViewModel(this);
    }
}
