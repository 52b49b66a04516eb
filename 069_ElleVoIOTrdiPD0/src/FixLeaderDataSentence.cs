using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.TrdiPd0.Models;

namespace ElleVo.IO.TrdiPd0
{
    /// <summary>
    /// This is the Fixed Leader Structure of a File Message.
    /// </summary>
    [DataSentenceDescriptorAttribute("PD0FixLeader")]
    public class FixLeaderDataSentence : DataSentence
    {
        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public FixLeaderDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            // Even with no data, the nested structures are created so CpuFirmware and
            // TimeBetweenPings are never null.
            CpuFirmware = new VersionType();
            TimeBetweenPings = new TimeType();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FixLeaderDataSentence(TimeSpan systemTime, byte[] byteArray, int Len)
            : base(systemTime)
        {
            // Reads fixed offsets 0 to 35 of byteArray and never consults Len, so the array must
            // hold at least 36 bytes or indexing throws. Two-byte fields are little-endian: low
            // byte first, high byte shifted left 8, so bytes 0x34, 0x12 give 0x1234.
            Id = Convert.ToUInt16(byteArray[0] | (byteArray[1] << 8));
            CpuFirmware = new VersionType();
            CpuFirmware.Version = byteArray[2];
            CpuFirmware.Revision = byteArray[3];
            AdcpConfig = (AdcpConfiguration)Convert.ToUInt16(byteArray[4]);
            BeamConfiguration = (BeamConfig)Convert.ToUInt16(byteArray[5]);
            DummyDataFlag = byteArray[6];
            Lag = byteArray[7];
            NBeams = byteArray[8];
            NBins = byteArray[9];
            PingsPerEnsemble = Convert.ToUInt16(byteArray[10] | (byteArray[11] << 8));
            // Bin length is stored in centimetres; a raw value of 400 gives 4.00 m.
            // CreateVelocityProfileSection multiplies this by the cell index to place each depth
            // cell.
            BinLength = Length.FromMetres(0.01 * Convert.ToUInt16((byteArray[12] | (byteArray[13] << 8))));
            // Left as the raw unsigned value, unlike BinLength, which is scaled to a Length.
            BlankAfterTransmit = Convert.ToUInt16(byteArray[14] | (byteArray[15] << 8));
            ProfilingMode = byteArray[16];
            PctCorrelationLow = byteArray[17];
            NCodeRepetitions = byteArray[18];
            PctGoodMin = byteArray[19];
            // Stored in millimetres per second; a raw value of 2000 gives 2.0 m/s.
            ErrVelocityMax = Speed.FromMetersPerSecond(0.001 * Convert.ToUInt16(byteArray[20] | (byteArray[21] << 8)));
            TimeBetweenPings = new TimeType();
            TimeBetweenPings.Minute = byteArray[22];
            TimeBetweenPings.Second = byteArray[23];
            TimeBetweenPings.Sec100 = byteArray[24];

            // Integer division by 8 drops the low three bits, and Math.Min limits the result to
            // 0..3. For example, raw 0x17 (23) gives 2, and raw 0x3F (63) would give 7 but is
            // clamped to 3.
            CoordSystemParms = (CoordinateSystemType)Math.Min(byteArray[25] / 8, 3);

            // Heading is a multiple of 0.01 degrees
            HeadingAlignment = Angle.FromDegrees(0.01 * (Int16)(byteArray[26] | byteArray[27] << 8)).Normalize();

            // Heading is a multiple of 0.01 degrees
            HeadingBias = Angle.FromDegrees(0.01 * (Int16)(byteArray[28] | byteArray[29] << 8)).Normalize();
            // Both sensor bytes are cast straight to Sensors without validation, so bit
            // combinations with no named member pass through unchanged.
            SensorSource = (Sensors)byteArray[30];
            AvailableSensors = (Sensors)byteArray[31];
            // Stored in centimetres; a raw value of 176 gives 1.76 m. CreateVelocityProfileSection
            // uses this as the depth offset of cell 0.
            DistanceToBin1Middle = Length.FromMetres(0.01 * Convert.ToUInt16(byteArray[32] | byteArray[33] << 8));
            TransmitLength = Length.FromMetres(0.01 * Convert.ToUInt16(byteArray[34] | (byteArray[35] << 8)));
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the Id
        /// </summary>
        public UInt16 Id { get; protected set; }

        /// <summary>
        /// Gets the CPU firmware version number. (Version and Revision).
        /// </summary>
        public VersionType CpuFirmware { get; protected set; }

        /// <summary>
        /// Gets the beam configuration.
        /// </summary>
        public BeamConfig BeamConfiguration { get; protected set; }

        /// <summary>
        /// Gets the Adcp configuration
        /// </summary>
        public AdcpConfiguration AdcpConfig { get; protected set; }

        /// <summary>
        /// Gets the Dummy Data Flags.
        /// </summary>
        public byte DummyDataFlag { get; protected set; }

        /// <summary>
        /// Gets the Lag length in cm.
        /// </summary>
        public byte Lag { get; protected set; }

        /// <summary>
        /// Gets the number of beams configured.
        /// </summary>
        public byte NBeams { get; protected set; }

        /// <summary>
        /// Gets the number of Bins.
        /// </summary>
        public byte NBins { get; protected set; }

        /// <summary>
        /// Gets the Pings per ensemble.
        /// </summary>
        public UInt16 PingsPerEnsemble { get; protected set; }

        /// <summary>
        /// Gets the Bin Length.
        /// </summary>
        public Length BinLength { get; protected set; }

        /// <summary>
        /// Gets the Blank After Transmit length in cm.
        /// </summary>
        public UInt16 BlankAfterTransmit { get; protected set; }

        /// <summary>
        /// Gets the Profiling Mode.
        /// </summary>
        public byte ProfilingMode { get; protected set; }

        /// <summary>
        /// Gets the %Low Correlation Threshold.
        /// </summary>
        public byte PctCorrelationLow { get; protected set; }

        /// <summary>
        /// Gets the Number of Code Repetitions.
        /// </summary>
        public byte NCodeRepetitions { get; protected set; }

        /// <summary>
        /// Gets the minimum %Good value.
        /// </summary>
        public byte PctGoodMin { get; protected set; }

        /// <summary>
        /// Gets the Error Velocity Maximum.
        /// </summary>
        public Speed ErrVelocityMax { get; protected set; }

        /// <summary>
        /// Gets the time between pings.
        /// </summary>
        public TimeType TimeBetweenPings { get; protected set; }

        /// <summary>
        /// Gets the  Coordinate Transformation.
        /// </summary>
        public CoordinateSystemType CoordSystemParms { get; protected set; }

        /// <summary>
        /// Gets the orientation offset.
        /// </summary>
        public Angle HeadingAlignment { get; protected set; }

        /// <summary>
        /// Gets the orientation offset.
        /// </summary>
        public Angle HeadingBias { get; protected set; }

        /// <summary>
        /// Gets the source of the orientation and speed of sound sensors.
        /// </summary>
        public Sensors SensorSource { get; protected set; }

        /// <summary>
        /// Gets the available sensors
        /// </summary>
        public Sensors AvailableSensors { get; protected set; }

        /// <summary>
        /// Gets the distance from center of transducers to first bin.
        /// </summary>
        public Length DistanceToBin1Middle { get; protected set; }

        /// <summary>
        /// Gets the Length of the transmitted pulse.
        /// </summary>
        public Length TransmitLength { get; protected set; }

        /// <summary>
        /// Gets the view model for this datasentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            // Returns a new view model on every get; nothing is cached.
            get { return new ElleVo.IO.TrdiPD0.ViewModels.Pd0FixLeaderDataSentenceViewModel(this); }
        }
        #endregion Public Properties
    }
}
