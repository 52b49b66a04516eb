namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Common.Helpers;
    using Common.Units;
    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;
    using ViewModels;

    /// <summary>
    /// Profiler data sentence
    ///
    /// Example for the Evnevio 61212 Multibeam profiler
    /// w r m _ d o : 4 0 a 1 7 0 0 0 0 0 5 7 4 0 0 0 0 0 3 c 0 0 0 9 0 e f e 0 5 3 2 c 0 0 3 0 7 0 4 0 1 0 0 3 8 0 2 8 4 6 1 8 0 9 6 1 9 2 0 0 c 1 3 4 2 0 1 4 9 3 2 9 1 5 8 2 1 1 1 7 9 2 0 1 2 1 5 4 0 0 3 3 5 4 2 8 0 5 2 2 1 3 b 9 f 7 d c c 3 8 7 3 c 4 5 4 0 c e 5 a c c d c 3 9 b 3 7 7 3 9 8 c b f f a 4 5 3 3 0 e 5 4 4 0 6 d c d 3 1 e c c 6 1 7 8 3 e 0 0 1 6 8 4 5 7 1 8 4 b 1 8 4 1 f 1 8 4 9 9 1 8 4 8 b 1 8 4 0 c 1 8 3 5 2 1 8 3 2 d 1 8 3 4 9 1 8 3 4 d 1 8 1 5 0 1 8 1 0 5 1 8 1 0 1 1 8 1 0 9 1 8 1 5 6 1 8 1 d 0 1 8 1 c _ ; c 3 4 \r \n
        /// </summary>
    internal class QuavevikProfilerDataSentence : DataSentence
    {
        /// <summary>
        /// data is an ASCII sentence: two leading characters, ten hex characters of reply header,
        /// then the payload from index 12.
        /// </summary>
        public QuavevikProfilerDataSentence(TimeSpan systemTime, byte[] data) : base(systemTime)
        {
            // Byte 1-12 [12 bytes]: format header
            // Delimiter[1 byte]; Slot Number[2 bytes]; Reply Mode[1 byte];
            // Format[2 bytes]; Size[4 bytes]; CheckSum[2 bytes];
            var replyHeader = new SlotReplyHeader(systemTime, HexStringToByteArray(Encoding.ASCII.GetString(data, 2, 10)));
            SlotNumber = replyHeader.SlotNumber;
            EvnevioFormat = replyHeader.Format;

            switch (replyHeader.ReplyMode)
            {
                case DataReplyMode.AsciiText:
                    // Everything after the two lead characters and ten header characters is
                    // payload, including any trailing checksum or line end.
                    var size = data.Length - 2 - 10;
                    FromAscii(Encoding.ASCII.GetString(data, 12, size));
                    break;
                case DataReplyMode.Hex:
                    // Hex replies are accepted but not decoded, so every decoded field keeps its
                    // default and Ranges stays null.
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("{0} is not supported", replyHeader.ReplyMode));
            }
        }

        private void FromAscii(string payload)
        {
            // Fixed-width fields; the offsets must stay contiguous, since the range samples are
            // read from offset 65, right after the 3-character unit flags at 62.
            var headPositionX = payload.Substring(0, 6);
            var headPositionY = payload.Substring(6, 6);
            var headPositionZ = payload.Substring(12, 6);
            var headRotation = payload.Substring(18, 6);
            var rangeTimeCorr = payload.Substring(24, 6);
            var profilerNSamples = payload.Substring(30, 5);
            var scanStartAngle = payload.Substring(35, 5);
            var scanStepSize = payload.Substring(40, 4);
            var sosvel = payload.Substring(44, 5);
            var timeOfScan = payload.Substring(49, 8);
            var scanDuration = payload.Substring(57, 5);
            var unitFlags = payload.Substring(62, 3);

            double value;
            HorizontalPosition = double.TryParse(headPositionX, out value) ? new Length(value, LengthUnit.Millimetre) : Length.Invalid;
            VerticalPosition = double.TryParse(headPositionY, out value) ? new Length(value, LengthUnit.Millimetre) : Length.Invalid;
            LongitudinalPosition = double.TryParse(headPositionZ, out value) ? new Length(value, LengthUnit.Millimetre) : Length.Invalid;
            // Rotation is sent in tenths of the unit; for example, 1800 becomes 180.
            RotationalPosition = double.TryParse(headRotation, out value) ? Angle.FromDegrees(value / 10) : Angle.Invalid;
            // Sent in microseconds; 1500 becomes 0.0015 s.
            EchoRangeTimeCorr = double.TryParse(rangeTimeCorr, out value) ? TimeSpan.FromSeconds(value / 1000000) : TimeSpan.Zero;

            int intValue;
            // An unparsable count gives zero samples, which later suppresses imaging and scan
            // data.
            NumberOfProfilerSamples = int.TryParse(profilerNSamples, out intValue) ? intValue : 0;
            // Angles are sent in sixteenths; for example, 64 becomes 4.
            ScanStartAngle = double.TryParse(scanStartAngle, out value) ? Angle.FromGrad(value / 16) : Angle.Invalid;
            ScanStepSize = double.TryParse(scanStepSize, out value) ? Angle.FromGrad(value / 16) : Angle.Invalid;
            // Sound velocity is sent in tenths of metres per second; 15000 becomes 1500 m/s.
            VelocityOfSound = double.TryParse(sosvel, out value) ? new Speed(value / 10, SpeedUnit.MetresPerSecond) : Speed.Invalid;

            try
            {
                // Time of scan is HHMMSScc; the last pair is hundredths, hence times 10 to give
                // milliseconds. For example, 12304507 becomes 12:30:45.070.
                StartOfScanTimeOfDay = new TimeSpan(0, int.Parse(timeOfScan.Substring(0, 2)),
                    int.Parse(timeOfScan.Substring(2, 2)), int.Parse(timeOfScan.Substring(4, 2)),
                    int.Parse(timeOfScan.Substring(6, 2)) * 10);
            }
            catch
            {
                // Any malformed or short time field falls back to midnight rather than failing the
                // whole sentence.
                StartOfScanTimeOfDay = TimeSpan.Zero;
            }

            ScanDuration = int.TryParse(scanDuration, out intValue) ? TimeSpan.FromMilliseconds(intValue) : TimeSpan.Zero;

            if (int.TryParse(unitFlags, out intValue))
            {
                // Convert.ToByte throws for values above 255, which aborts construction of the
                // sentence.
                var unit = Convert.ToByte(intValue);
                ProfilerOrientation = IsBitSet(unit, 0) ? ProfilerOrientation.Reversed : ProfilerOrientation.Upright;
                ProfilerDataType = IsBitSet(unit, 1) ? ProfilerDataType.RawTenMicroSecondsOrCentimetres : ProfilerDataType.RawMicroSecondsOrMillimetres;
                ProfilerPingTimeMode = IsBitSet(unit, 4) ? ProfilerPingTimeMode.IncludesPingTime : ProfilerPingTimeMode.ExcludesPingTime;
            }
            else
            {
                // default os set by Evnevio documentation when values are unavailable
                ProfilerOrientation = ProfilerOrientation.Upright;
                ProfilerDataType = ProfilerDataType.RawMicroSecondsOrMillimetres;
                ProfilerPingTimeMode = ProfilerPingTimeMode.ExcludesPingTime;
            }

            // Each sample is 5 characters starting at offset 65; a payload shorter than the count
            // implies makes Substring throw.
            Ranges = new List<double>(NumberOfProfilerSamples);
            for (int i = 0; i < NumberOfProfilerSamples; i++)
            {
                var start = 65 + (i * 5);
                // Samples that fail to parse, or whose format is not handled, stay NaN so the
                // index still matches the azimuth step.
                var v = double.NaN;
                if (double.TryParse(payload.Substring(start, 5), out value))
                {
                    switch (EvnevioFormat)
                    {
                        case EvnevioFormat.Processed:
                            // Processed samples in millimetres become metres (2500 gives 2.5); the
                            // other data type is divided by 100.
                            v = ProfilerDataType == ProfilerDataType.RawMicroSecondsOrMillimetres ? value / 1000 : value / 100;
                            break;
                        case EvnevioFormat.Raw:
                            // Raw time of flight is halved for the two-way path; for example, 2000
                            // us at 1500 m/s gives 0.002 * 1500 / 2 = 1.5 m.
                            v = ProfilerDataType == ProfilerDataType.RawMicroSecondsOrMillimetres ? (value / 1000000) * VelocityOfSound.MetresPerSecond / 2.0 : (value / 100000) * VelocityOfSound.MetresPerSecond / 2.0;
                            break;
                        default:
                            break;
                    }
                }

                Ranges.Add(v);
            }
        }


        /// <summary>
        /// Reads pairs of hex digits into bytes; an odd trailing digit is dropped and a non-hex
        /// pair throws.
        /// </summary>
        private static byte[] HexStringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        private static bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }


        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public override DataSentenceViewModel ViewModel => new QuavevikProfilerDataSentenceViewModel(this);

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public QuavevikProfilerConfiguration Config { get; set; }
        /// <summary>
        ///Gets the Head position Position in the X ordinate (can be positive or negative).
        /// </summary>
        /// <value>The horizontal position</value>
        public Length HorizontalPosition { get; private set; }
        /// <summary>
        /// Gets the Head position Position in the Y ordinate (can be Up or Down).
        /// </summary>
        /// <value>The vertical position</value>
        public Length VerticalPosition { get; private set; }
        /// <summary>
        /// Gets the Head position Position in the Z ordinate (can be Longitudinal fore or aft).
        /// </summary>
        /// <value>The longitudinal position</value>
        public Length LongitudinalPosition { get; private set; }
        /// <summary>
        /// Gets the Head position Heading.
        /// </summary>
        /// <value>The rotational position</value>
        public Angle RotationalPosition { get; private set; }

        /// <summary>
        /// Gets the Echo Range Time Corrected in seconds. Range = // Range = (Echo Range Time Corr * Velocity of Sound at Head) / 2
        /// </summary>
        /// <value>The echo range time corr.</value>
        public TimeSpan EchoRangeTimeCorr { get; private set; }

        /// <summary>
        /// Gets the Number of Profiler samples.
        /// </summary>
        /// <value>The number of profiler samples.</value>
        public int NumberOfProfilerSamples { get; private set; }
        /// <summary>
        /// Gets the Scan Start Angle.
        /// </summary>
        public Angle ScanStartAngle { get; private set; }
        /// <summary>
        /// Gets the Scan Step Size.
        /// </summary>
        public Angle ScanStepSize { get; private set; }
        /// <summary>
        /// Gets the sound velocity
        /// </summary>
        /// <value>The velocity of sound.</value>
        public Speed VelocityOfSound { get; private set; }

        /// <summary>
        /// Gets the Start of Scan Time (time of day)
        /// </summary>
        /// <value>The start time of scan.</value>
        public TimeSpan StartOfScanTimeOfDay { get; private set; }

        /// <summary>
        /// Gets the Scan Duration.
        /// </summary>
        public TimeSpan ScanDuration { get; private set; }
        /// <summary>
        /// Gets the Profiler Orientation.
        /// </summary>
        public ProfilerOrientation ProfilerOrientation { get; private set; }
        /// <summary>
        /// Gets the Profiler Data Type.
        /// </summary>
        public ProfilerDataType ProfilerDataType { get; private set; }
        /// <summary>
        /// Gets the Profiler Ping Time Mode.
        /// </summary>
        public ProfilerPingTimeMode ProfilerPingTimeMode { get; private set; }
        /// <summary>
        /// Gets the Range Profile
        /// </summary>
        /// <value>The ranges.</value>
        public List<double> Ranges { get; private set; }
        /// <summary>
        /// Gets the evnevio Format.
        /// </summary>
        /// <value>The evnevio format.</value>
        public EvnevioFormat EvnevioFormat { get; private set; }
        /// <summary>
        /// Gets the Slot Number (1-4)
        /// </summary>
        /// <value>The slot number.</value>
        public int SlotNumber { get; private set; }
        /// <summary>
        /// Gets the sound velocity observation.
        /// </summary>
        /// <value>The sound velocity observation.</value>
        public SpeedObservation SoundVelocityObservation { get; private set; }
        /// <summary>
        /// Gets the imaging observation.
        /// </summary>
        /// <value>The imaging observation.</value>
        public ImagingObservation ImagingObservation { get; private set; }
        /// <summary>
        /// Gets the scan data observation.
        /// </summary>
        /// <value>The scan data observation.</value>
        public ScanDataObservation ScanDataObservation { get; private set; }

        /// <summary>
        /// Creates the transform.
        /// </summary>
        /// <returns>RigidBodyTransform.</returns>
        private RigidBodyTransform CreateTransform()
        {
            // RotationalPosition: 0 .. 179, 180 .. 359
            var quaternion = Quaternion.Create(Angle.FromDegrees(0), Angle.FromDegrees(90), Angle.FromDegrees(-90),
                Angle.FromDegrees(0), Angle.FromDegrees(0), RotationalPosition.Inverse());
            // Head position
            var translation = new Translation(HorizontalPosition.Metres, LongitudinalPosition.Metres, VerticalPosition.Metres);
            // The rotation is built with RotationalPosition inverted, and the translation order is
            // X, Z, Y, taking Z before the vertical Y.
            return new RigidBodyTransform(quaternion, translation);
        }

        /// <summary>
        /// Converts to observations.
        /// </summary>
        /// <returns>List&lt;Observation&gt;.</returns>
        public override List<Observation> ToObservations()
        {
            // Also sets the observation properties that PublishObservations reads, so it must run
            // before publishing.
            var observations = new List<Observation>();

            // 1) Sound Velocity
            if (VelocityOfSound.IsValid)
            {
                SoundVelocityObservation = new SpeedObservation(ActualSystemTime, VelocityOfSound);
                observations.Add(SoundVelocityObservation);
            }
            // 2) ImagingObservation
            if (Ranges != null && Ranges.Count > 0)
            {
                var azimuthStart = ScanStartAngle.Radians;
                var azimuthStep = ScanStepSize.Radians;

                ImagingObservation = new ImagingObservation(ActualSystemTime)
                {
                    CoordinateSystem = CoordinateSystem.Spherical,
                    AcquisitionEndTime = ActualSystemTime + ScanDuration,
                    SphericalRange = Ranges,
                    SphericalAzimuthStart = azimuthStart,
                    SphericalAzimuthStep = azimuthStep
                };

                // head transform
                if (SlotNumber == Config.Master.SlotNumber)
                {
                    if (Config.Master.OverrideRigidTransform)
                    {
                        ImagingObservation.RigidBodyTransform = new RigidBodyTransform(Config.Master.RigidTransform.Rotation, Config.Master.RigidTransform.Translation);
                    }
                    else
                    {
                        ImagingObservation.RigidBodyTransform = CreateTransform();
                    }
                }
                else
                {
                    if (Config.Slave.OverrideRigidTransform)
                    {
                        ImagingObservation.RigidBodyTransform = new RigidBodyTransform(Config.Slave.RigidTransform.Rotation, Config.Slave.RigidTransform.Translation);
                    }
                    else
                    {
                        ImagingObservation.RigidBodyTransform = CreateTransform();
                    }
                }

                observations.Add(ImagingObservation);
                // 3) ScanDataObservation

                ScanDataObservation = new ScanDataObservation(ActualSystemTime, ScanStartAngle, ScanStepSize, LengthUnit.Millimetre, Scale.FromUnity(1),
                    Ranges.Select(i => double.IsNaN(i) ? (ushort)0 : Convert.ToUInt16(i*1000)).ToList());
                observations.Add(ScanDataObservation);
            }

            return observations;
        }
    }
}
