/*
 * Decodes the fixed-leader section of a PD0 ensemble, a block of instrument settings, from a byte
 * array whose index 0 is the section's first byte. The parsing constructor reads fixed byte
 * positions. It turns little-endian 16-bit pairs into integers, scales them into Length, Speed and
 * Angle values, and hands bytes 4 and 5 to the two private bit decoders. The parameterless
 * constructor only creates the version and ping-interval holders. Setters are protected, so values
 * stay as parsed unless a subclass changes them.
 */
using ElleVo.IO.Trdi.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections;
using Length = ElleVo.Common.Units.Length;
using Angle = ElleVo.Common.Units.Angle;
using Speed = ElleVo.Common.Units.Speed;

namespace ElleVo.IO.Trdi.Models
{
    [DataSentenceDescriptor("PD0FixLeader")]
    public class FixLeaderDataSentence : DataSentence
    {
        /// <summary>
        /// Leaves every setting at its default and allocates only the two reference-type holders,
        /// so those two are not null.
        /// </summary>
        public FixLeaderDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            CPUFirmware = new VersionType();
            TimeBetweenPings = new TimeType();
        }

        /// <summary>
        /// Reads indices 0 to 35, so byteArray needs at least 36 bytes or an
        /// IndexOutOfRangeException is thrown. Each 16-bit value is low byte first: bytes 0x2C,0x01
        /// give 0x012C = 300.
        /// </summary>
        public FixLeaderDataSentence(TimeSpan systemTime, byte[] byteArray, int Len) : base(systemTime)
        {
            ID = Convert.ToUInt16(byteArray[0] | byteArray[1] << 8);
            CPUFirmware = new VersionType();
            CPUFirmware.Version = byteArray[2];
            CPUFirmware.Revision = byteArray[3];

            AdcpConfig = ByteToAdcpConfig(byteArray[4]);

            BeamConfiguration = ByteToBeamConfig(byteArray[5]);

            DummyDataFlag = byteArray[6];
            Lag = byteArray[7];
            NBeams = byteArray[8];
            NBins = byteArray[9];

            PingsPerEnsemble = Convert.ToUInt16(byteArray[10] | byteArray[11] << 8);

            // Bin length is in centimetres, so a raw 300 becomes 3.00 m.
            BinLength = Length.FromMetres(0.01 * Convert.ToUInt16(byteArray[12] | byteArray[13] << 8));
            BlankAfterTransmit = Convert.ToUInt16(byteArray[14] | byteArray[15] << 8);
            ProfilingMode = byteArray[16];
            PctCorrelationLow = byteArray[17];
            NCodeRepetitions = byteArray[18];
            PctGoodMin = byteArray[19];
            // Stored in mm/s, so a raw 2000 gives 2.000 m/s.
            ErrVelocityMax = Speed.FromMetersPerSecond(0.001 * Convert.ToUInt16(byteArray[20] | byteArray[21] << 8));
            TimeBetweenPings = new TimeType();
            TimeBetweenPings.Minute = byteArray[22];
            TimeBetweenPings.Second = byteArray[23];
            TimeBetweenPings.Sec100 = byteArray[24];
            // Only the thresholds 8, 16 and 24 matter, so the low three bits have no effect: 0x07
            // gives Beam, 0x17 (23) gives Ship, and 0x1F (31) or any value from 24 up gives Earth.
            CoordSystemParms = byteArray[25] < 8
                ? CoordinateSystemType.Beam : byteArray[25] < 16
                ? CoordinateSystemType.Instrument : byteArray[25] < 24
                ? CoordinateSystemType.Ship : CoordinateSystemType.Earth;
            // Cast to short so the pair is signed hundredths of a degree: 0xFF,0xFF gives -1, that
            // is -0.01°, before normalizing.
            HeadingAlignment = Angle.FromDegrees(0.01 * (short)(byteArray[26] | byteArray[27] << 8)).Normalize();
            HeadingBias = Angle.FromDegrees(0.01 * (short)(byteArray[28] | byteArray[29] << 8)).Normalize();
            SensorSource = byteArray[30];
            AvailableSensors = byteArray[31];
            DistanceToBin1Middle = Length.FromMetres(0.01 * Convert.ToUInt16(byteArray[32] | byteArray[33] << 8));
            TransmitLength = Length.FromMetres(0.01 * Convert.ToUInt16(byteArray[34] | byteArray[35] << 8));
        }

        /// <summary>
        /// Builds the configuration by OR-ing flags onto a starting value. Bit 7 selects up-facing,
        /// bits 0-2 choose a frequency pattern, bit 4 adds the convex flag and bits 5-6 add a
        /// sensor setting; bit 3 is not read. BitArray treats bit 0 as the least significant bit,
        /// so 0x81 yields up-facing plus the 150 kHz pattern.
        /// </summary>
        private AdcpConfiguration ByteToAdcpConfig(byte b)
        {
            var adcpConfiguration = AdcpConfiguration.Freq75Khz;

            var bits = new BitArray(new[] { b });

            if (bits[7]) adcpConfiguration |= AdcpConfiguration.UpFacingBeam;

            // Bit patterns 6 and 7 in bits 0-2 match no branch and add no frequency flag.
            if (!bits[0] && !bits[1] && !bits[2]) adcpConfiguration |= AdcpConfiguration.Freq75Khz;
            else if (bits[0] && !bits[1] && !bits[2]) adcpConfiguration |= AdcpConfiguration.Freq150Khz;
            else if (!bits[0] && bits[1] && !bits[2]) adcpConfiguration |= AdcpConfiguration.Freq300Khz;
            else if (bits[0] && bits[1] && !bits[2]) adcpConfiguration |= AdcpConfiguration.Freq600Khz;
            else if (!bits[0] && !bits[1] && bits[2]) adcpConfiguration |= AdcpConfiguration.Freq1200Khz;
            else if (bits[0] && !bits[1] && bits[2]) adcpConfiguration |= AdcpConfiguration.Freq2400Khz;

            if (bits[4]) adcpConfiguration |= AdcpConfiguration.ConvexBeam;

            // Bit 5 alone gives SensorConfig2; bit 6 set, with or without bit 5, gives
            // SensorConfig3.
            if (!bits[5] && !bits[6]) adcpConfiguration |= AdcpConfiguration.Freq75Khz;
            else if (bits[5] && !bits[6]) adcpConfiguration |= AdcpConfiguration.SensorConfig2;
            else adcpConfiguration |= AdcpConfiguration.SensorConfig3;

            return adcpConfiguration;
        }

        /// <summary>
        /// Applies the same bit scheme to byte 5: bits 0-1 choose a beam angle, and both set adds
        /// no angle flag; bits 4-5 choose the beam count and demodulation.
        /// </summary>
        private BeamConfig ByteToBeamConfig(byte b)
        {
            var beamConfig = BeamConfig.Angle15E;

            var bits = new BitArray(new[] { b });

            if (!bits[0] && !bits[1]) beamConfig |= BeamConfig.Angle15E;
            else if (bits[0] && !bits[1]) beamConfig |= BeamConfig.Angle20E;
            else if (!bits[0] && bits[1]) beamConfig |= BeamConfig.Angle30E;

            // Bit 4 clear means four beams whatever bit 5 holds; only with bit 4 set does bit 5
            // pick between the two five-beam variants, so 0x30 gives Config5BeamJanus2Demod.
            if (!bits[4]) beamConfig |= BeamConfig.Config4Beam;
            else if (bits[5]) beamConfig |= BeamConfig.Config5BeamJanus2Demod;
            else
                beamConfig |= BeamConfig.Config5BeamJanusDemod;

            return beamConfig;
        }

        #region Properties

        public ushort ID { get; protected set; }

        public VersionType CPUFirmware { get; protected set; }

        public BeamConfig BeamConfiguration { get; protected set; }
        public AdcpConfiguration AdcpConfig { get; protected set; }

        public byte DummyDataFlag { get; protected set; }

        public byte Lag { get; protected set; }

        public byte NBeams { get; protected set; }

        public byte NBins { get; protected set; }

        public ushort PingsPerEnsemble { get; protected set; }

        public Length BinLength { get; protected set; }

        public ushort BlankAfterTransmit { get; protected set; }

        public byte ProfilingMode { get; protected set; }

        public byte PctCorrelationLow { get; protected set; }

        public byte NCodeRepetitions { get; protected set; }

        public byte PctGoodMin { get; protected set; }

        public Speed ErrVelocityMax { get; protected set; }

        public TimeType TimeBetweenPings { get; protected set; }

        public CoordinateSystemType CoordSystemParms { get; protected set; }

        public Angle HeadingAlignment { get; protected set; }

        public Angle HeadingBias { get; protected set; }

        public byte SensorSource { get; protected set; }

        public byte AvailableSensors { get; protected set; }

        public Length DistanceToBin1Middle { get; protected set; }

        public Length TransmitLength { get; protected set; }

        #endregion

        /// <summary>
        /// A new view model is built on every read of this property.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new Pd0FixLeaderDataSentenceViewModel(this);
    }
}
