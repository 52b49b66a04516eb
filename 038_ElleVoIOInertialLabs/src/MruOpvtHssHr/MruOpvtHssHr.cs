/*
 * Decodes one 151-byte binary record from an inertial and GNSS unit into typed quantities such as
 * angles, rates, accelerations, positions, speeds, motion values and latencies. The constructor
 * does all the work: it reads each field in a fixed sequence from a slice of the caller's buffer,
 * and the properties then expose the results. Heave, surge and sway scaling comes from the
 * caller's config object. The message's UTC time is built from the GPS time of week and completed
 * by TimeController. ViewModel wraps the decoded record for display.
 */
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.IO;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr
{
    internal class MruOpvtHssHr :
        DataSentence,
        IMessageUtc
    {
        /// <summary>
        /// Gravity constant, in m/s², used to turn the accelerometer readings from g units into
        /// m/s².
        /// </summary>
        private const double g = 9.8106;
        public MruOpvtHssHr(TimeSpan sysTime, byte[] buffer, int offset, int count,
            OpvtHssHrConfig config)
        {
            // The reads below consume exactly 151 bytes, so any other length would either run past
            // the slice or leave bytes unread.
            if (count != 151)
            {
                throw new FormatException();
            }

            SystemTime = sysTime;

            // with little-endian byte ordering
            using (var ms = new MemoryStream(buffer, offset, count))
            {
                // The MemoryStream limits the reader to buffer[offset .. offset+count). Each read
                // advances the position, so the order of the reads must match the record layout
                // exactly.
                using (var br = new BinaryReader(ms))
                {
                    // Angles arrive in thousandths of a degree, so a raw 123456 becomes 123.456°.
                    // Heading is read unsigned, while pitch and roll are signed.
                    Heading = Angle.FromDegrees(br.ReadUInt32() / 1000.0);
                    Pitch = Angle.FromDegrees(br.ReadInt32() / 1000.0);
                    Roll = Angle.FromDegrees(br.ReadInt32() / 1000.0);

                    // Rates arrive in 1/100000 °/s, so a raw 1500000 becomes 15 °/s.
                    GyroX = AngularVelocity.FromDegreesPerSecond(br.ReadInt32() / 100000.0);
                    GyroY = AngularVelocity.FromDegreesPerSecond(br.ReadInt32() / 100000.0);
                    GyroZ = AngularVelocity.FromDegreesPerSecond(br.ReadInt32() / 100000.0);

                    // The raw value is in millionths of g and is multiplied by g, with g being the
                    // constant above.
                    AccX = LinearAcceleration.FromMetresPerSecond2(br.ReadInt32() * g / 1000000.0);
                    // For example, a raw 1000000 gives 1 g, which is 9.8106 m/s².
                    AccY = LinearAcceleration.FromMetresPerSecond2(br.ReadInt32() * g / 1000000.0);
                    AccZ = LinearAcceleration.FromMetresPerSecond2(br.ReadInt32() * g / 1000000.0);

                    // The 16-bit value is multiplied by 10 in integer arithmetic, giving at most
                    // ±327680, which cannot overflow.
                    MagX = br.ReadInt16() * 10;
                    MagY = br.ReadInt16() * 10;
                    MagZ = br.ReadInt16() * 10;

                    // The 16-bit status word is cast straight to the enum, so bits without a named
                    // member are kept.
                    UnitStatus = (MruOpvt.UnitStatus)br.ReadUInt16();
                    // The raw value is in thousandths, so 12000 becomes 12.0.
                    SupplyVoltage = br.ReadUInt16() / 1000.0;
                    // Tenths of a degree, so a raw 235 becomes 23.5 °C.
                    Temperature = Temperature.FromCelcius(br.ReadInt16() / 10.0);

                    // Positions use 64-bit integers in 1e-9 degree steps.
                    Latitude = Latitude.FromDegrees(br.ReadInt64() / 1000000000.0);
                    Longitude = Longitude.FromDegrees(br.ReadInt64() / 1000000000.0);
                    Altitude = Length.FromMetres(br.ReadInt32() / 1000.0);

                    EastSpeed = Speed.FromMetersPerSecond(br.ReadInt32() / 100.0);
                    NorthSpeed = Speed.FromMetersPerSecond(br.ReadInt32() / 100.0);
                    VerticalSpeed = Speed.FromMetersPerSecond(br.ReadInt32() / 100.0);

                    // The cast to double makes the division floating-point, so fractions of the
                    // configured range are kept.
                    Heave = Length.FromMetres((double)br.ReadInt32() / config.HeaveRange);
                    Surge = Length.FromMetres((double)br.ReadInt16() / config.SurgeSwayRange);
                    Sway = Length.FromMetres((double)br.ReadInt16() / config.SurgeSwayRange);

                    HeaveVelocity = Speed.FromMetersPerSecond(br.ReadInt16() / 100.0);
                    SurgeVelocity = Speed.FromMetersPerSecond(br.ReadInt16() / 100.0);
                    SwayVelocity = Speed.FromMetersPerSecond(br.ReadInt16() / 100.0);

                    LatitudeGnss = Latitude.FromDegrees(br.ReadInt64() / 1000000000.0);
                    LongitudeGnss = Longitude.FromDegrees(br.ReadInt64() / 1000000000.0);
                    AltitudeGnss = Length.FromMetres(br.ReadInt32() / 1000.0);

                    HorizontalSpeedGnss = Speed.FromMetersPerSecond(br.ReadInt32() / 100.0);
                    TrackOverGroundGnss = Angle.FromDegrees(br.ReadUInt16() / 100.0);
                    VerticalSpeedGnss = Speed.FromMetersPerSecond(br.ReadInt32() / 100.0);

                    // Milliseconds since the start of the GPS week.
                    GpsTimeOfWeek = TimeSpan.FromMilliseconds(br.ReadUInt32());

                    // alignment/padding bytes
                    br.ReadUInt16();

                    // seconds of day
                    var utcSod = TimeSpan.FromSeconds(
                        (GpsTimeOfWeek.TotalSeconds - GpsTime.LeapSeconds) % ElleVo.Common.Time.Constants.SecondsPerDay);
                    // The leap-second offset is removed and the result is reduced to seconds of
                    // day. For example, 90,018 s less 18 s gives 90,000 s, and mod 86,400 leaves
                    // 3,600 s, which is 01:00:00. The date comes from TimeController, not from the
                    // record. A time of week smaller than the offset gives a negative remainder.
                    MessageUtc = TimeController.UtcDateTimeFromUtcTimeOfDay(utcSod);

                    // Each byte is decoded by its type's Create factory.
                    GnssInfo1 = MruOpvt.GnssInfo1.Create(br.ReadByte());
                    GnssInfo2 = MruOpvt.GnssInfo2.Create(br.ReadByte());
                    NumSatellites = br.ReadByte();

                    // This latency is read unsigned, whereas the three latencies further down are
                    // read as signed 16-bit values.
                    VelocityLatency = TimeSpan.FromMilliseconds(br.ReadUInt16());

                    // alignment/padding byte
                    br.ReadByte();

                    GnssHeading = Angle.FromDegrees(br.ReadUInt16() / 100.0);
                    HeadingLatency = TimeSpan.FromMilliseconds(br.ReadInt16());
                    PositionLatency = TimeSpan.FromMilliseconds(br.ReadInt16());
                    AdditionalVelocityLatency = TimeSpan.FromMilliseconds(br.ReadInt16());

                    // Units of 2 Pa, so a raw 50000 becomes 100,000 Pa.
                    PBar = Pressure.FromPascals(br.ReadUInt16() * 2.0);
                    // Centimetres, converted to metres.
                    HBar = Length.FromMetres(br.ReadInt32() / 100.0);

                    // This is the last of the 151 bytes. Any nonzero byte reads as true.
                    NewGps = br.ReadBoolean();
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

        public MruOpvt.UnitStatus UnitStatus { get; }

        public double SupplyVoltage { get; }

        public Temperature Temperature { get; }

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        public Length Altitude { get; }

        public Length Heave { get; }

        public Length Surge { get; }

        public Length Sway { get; }

        public Speed HeaveVelocity { get; }

        public Speed SurgeVelocity { get; }

        public Speed SwayVelocity { get; }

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

        public MruOpvt.GnssInfo1 GnssInfo1 { get; }

        public MruOpvt.GnssInfo2 GnssInfo2 { get; }

        public int NumSatellites { get; }

        public Angle GnssHeading { get; }

        public TimeSpan HeadingLatency { get; }

        public TimeSpan PositionLatency { get; }

        public TimeSpan VelocityLatency { get; }

        public TimeSpan AdditionalVelocityLatency { get; }

        public Length SignificantWaveHeight { get; }

        public Pressure PBar { get; }

        public Length HBar { get; }

        public bool NewGps { get; }

        /// <summary>
        /// A new view model is created on each access.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.OpvtHssHrViewModel(this);
    }
}
