/*
 * Splits a whole PD0 ensemble into its sections and keeps one decoded object per known section
 * type. The constructor runs Decode, which reads the header's offset table and parses the fixed
 * leader first to learn the cell count and coordinate system. It then walks the remaining offsets,
 * identifies each section by its two-byte ID and copies it into its own array for the matching
 * parser. A velocity profile combining the leaders, velocity and per-cell quality sections is
 * built on first access to AdcpProfileSection.
 */
using ElleVo.Common.Units;
using ElleVo.IO.Trdi.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Trdi.Models
{
    [DataSentenceDescriptor("PD0")]
    public class TrdiPd0DataSentence : DataSentence
    {
        #region Private Members

        /// <summary>
        /// Created after Decode has filled the section properties. The thread-safe mode runs the
        /// factory once even if several threads read the profile together, and a later Decode call
        /// does not rebuild a value already read.
        /// </summary>
        private readonly Lazy<AdcpProfileSection> lazyVelocityProfileSection;

        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Treats the entire buffer as one ensemble, starting at index 0.
        /// </summary>
        public static TrdiPd0DataSentence Create(TimeSpan systemTime, byte[] buffer)
        {
            return new TrdiPd0DataSentence(systemTime, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Cell count handed to the cell-based parsers; it is 30 until Decode replaces it with the
        /// fixed leader's NBins.
        /// </summary>
        private int numCells = 30;
        public TrdiPd0DataSentence(TimeSpan systemTime, byte[] buffer, int offset, int count) : base(systemTime, buffer, offset, count)
        {
            Decode(buffer, count);
            lazyVelocityProfileSection = new Lazy<AdcpProfileSection>(CreateVelocityProfileSection, true);
        }

        #endregion

        #region PD0 parsing

        /// <summary>
        /// Returns early, leaving unset properties as they were, when the data is too short for the
        /// header, the offset table or the 59-byte fixed leader. Byte 5 holds the section count n,
        /// and the offset table follows at byte 6 with two bytes per section, low byte first. With
        /// n = 6 the header spans 18 bytes and the offsets sit at bytes 6-17.
        /// </summary>
        public void Decode(byte[] byteArray, int len)
        {
            int available = Math.Min(len, byteArray.Length);
            if (available < 6) return;

            int numDataTypes = byteArray[5];
            int headerlength = 6 + numDataTypes * 2;
            if (numDataTypes == 0 || headerlength > available) return;

            int[] offset = new int[numDataTypes];
            byte[] dataTypesByte = new byte[headerlength];

            Array.Copy(byteArray, dataTypesByte, headerlength);

            for (int i = 0; i < numDataTypes; i++)
            {
                offset[i] = (dataTypesByte[(i * 2) + 6] + dataTypesByte[(i * 2) + 7] * 256);
            }

            // The first offset is taken to be the fixed leader, and all 59 of its bytes must lie
            // within the available data.
            if (offset[0] + 59 > available) return;

            byte[] fixLeaderByte = new byte[59];
            Array.Copy(byteArray, offset[0], fixLeaderByte, 0, 59);
            FixLeaderSentence = new FixLeaderDataSentence(ActualSystemTime, fixLeaderByte, 59);
            // Must come before the loop, since the velocity, quality and bottom-track parsers take
            // numCells and coordinateSystem from here.
            numCells = FixLeaderSentence.NBins;
            var coordinateSystem = FixLeaderSentence.CoordSystemParms;

            for (int j = 1; j < numDataTypes; j++)
            {
                int usableOffset = offset[j];
                // A section runs up to the next offset. The last section ends two bytes before
                // len, leaving out the ensemble's trailing two bytes, so with len 1000 and a final
                // offset 900 it gets 98 bytes. Offsets that do not increase give a length below 2,
                // and that section is skipped.
                int usableLength = (j == numDataTypes - 1) ? (len - 2 - offset[j]) : (offset[j + 1] - offset[j]);

                if (usableLength < 2 || usableOffset + usableLength > available) continue;

                // The section ID is the section's own first two bytes, low byte first, so bytes
                // 0x00,0x01 give 0x0100, the velocity ID.
                var dataType = (TrdiDataTypes)(byteArray[offset[j]] + (byteArray[offset[j] + 1] * 256));

                switch (dataType)
                {
                    case TrdiDataTypes.SttSelected:
                        continue;

                    case TrdiDataTypes.AmbientData:
                        continue;

                    case TrdiDataTypes.VLdrSelected:
                        // The variable-leader parser reads bytes 0-41, so shorter sections are
                        // skipped instead of being indexed past their end.
                        if (usableLength < 42) continue;
                        byte[] varLeaderByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, varLeaderByte, 0, usableLength);
                        VarLeaderSentence = new VarLeaderDataSentence(ActualSystemTime, varLeaderByte, usableLength);
                        continue;

                    // A second section with the same ID replaces the object decoded from the
                    // first.
                    case TrdiDataTypes.VelSelected:
                        byte[] velocityByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, velocityByte, 0, usableLength);
                        VelocityDataSentence = new VelocityDataSentence(ActualSystemTime, velocityByte, usableLength, numCells, coordinateSystem);
                        continue;

                    case TrdiDataTypes.CorSelected:
                        byte[] correlationByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, correlationByte, 0, usableLength);
                        CorrelationMagnitudeDataSentence = new CellQaDataSentence(ActualSystemTime, correlationByte, usableLength, numCells);
                        continue;

                    case TrdiDataTypes.AmpSelected:
                        byte[] intensityByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, intensityByte, 0, usableLength);
                        EchoIntensityDataSentence = new CellQaDataSentence(ActualSystemTime, intensityByte, usableLength, numCells);
                        continue;

                    case TrdiDataTypes.PctSelected:
                        byte[] percentByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, percentByte, 0, usableLength);
                        PercentGoodDataSentence = new CellQaDataSentence(ActualSystemTime, percentByte, usableLength, numCells);
                        continue;

                    case TrdiDataTypes.BotSelected:
                        byte[] bottomTrackByte = new byte[usableLength];
                        Array.Copy(byteArray, usableOffset, bottomTrackByte, 0, usableLength);
                        BottomTrackDataSentence = new BottomTrackDataSentence(ActualSystemTime, bottomTrackByte, usableLength, coordinateSystem);
                        continue;
                    default:
                        continue;
                }

            }
        }

        #endregion PD0 Parsing

        #region Properties

        public FixLeaderDataSentence FixLeaderSentence { get; set; }

        public VarLeaderDataSentence VarLeaderSentence { get; set; }

        public VelocityDataSentence VelocityDataSentence { get; set; }

        public CellQaDataSentence CorrelationMagnitudeDataSentence { get; set; }

        public CellQaDataSentence EchoIntensityDataSentence { get; set; }

        public CellQaDataSentence PercentGoodDataSentence { get; set; }

        public BottomTrackDataSentence BottomTrackDataSentence { get; set; }

        public AdcpProfileSection AdcpProfileSection => lazyVelocityProfileSection.Value;

        #endregion

        public override DataSentenceViewModel ViewModel => new TRdiPd0DataSentenceViewModel(this);

        #region Types

        /// <summary>
        /// Values match the two-byte section IDs read in Decode; IDs without a case there fall to
        /// default and are ignored.
        /// </summary>
        [Flags]
        public enum TrdiDataTypes
        {
            FLdrSelected = 0x0000,
            VLdrSelected = 0x0080,
            VelSelected = 0x0100,
            CorSelected = 0x0200,
            AmpSelected = 0x0300,
            PctSelected = 0x0400,
            SttSelected = 0x0500,
            BotSelected = 0x0600,

            Prm0 = 0x0700,

            VelGood = 0x0701,
            VelSum = 0x0702,
            VelSumSqr = 0x0703,

            Bm5VelSelected = 0x0A00,
            Bm5CorSelected = 0x0B00,
            Bm5AmpSelected = 0x0C00,

            AmbientData = 0x0C02,

            Bm5PctSelected = 0x0D00,
            Bm5SttSelected = 0x0E00,

            Prm0_5 = 0x1300,
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Returns null when no velocity section was decoded. Otherwise it reads FixLeaderSentence
        /// and VarLeaderSentence directly, so both must be set whenever a velocity section is. Only
        /// cells whose four beam velocities are all valid are kept, so DepthCells can be shorter
        /// than NumCells and can skip positions.
        /// </summary>
        private AdcpProfileSection CreateVelocityProfileSection()
        {
            if (VelocityDataSentence == null) return null;

            var depthCells = new List<DepthCell>();

            var dist1Bin = (float)FixLeaderSentence.DistanceToBin1Middle.Metres;
            for (int j = 0; j < VelocityDataSentence.NumCells; j++)
            {
                if (VelocityDataSentence.Velocity1[j].IsValid &&
                    VelocityDataSentence.Velocity2[j].IsValid &&
                    VelocityDataSentence.Velocity3[j].IsValid &&
                    VelocityDataSentence.Velocity4[j].IsValid)
                {
                    // Depth offset counts from the middle of bin 1: with 2.50 m to bin 1 and 1.00
                    // m bins, cell j = 3 sits at 5.50 m. Dropped cells still advance j, so kept
                    // cells keep their true depths.
                    var cell = new DepthCell
                    {
                        DepthOffset = dist1Bin + (j * (float)FixLeaderSentence.BinLength.Metres),
                        Vel1 = (float)VelocityDataSentence.Velocity1[j].MetresPerSecond,
                        Vel2 = (float)VelocityDataSentence.Velocity2[j].MetresPerSecond,
                        Vel3 = (float)VelocityDataSentence.Velocity3[j].MetresPerSecond,
                        Vel4 = (float)VelocityDataSentence.Velocity4[j].MetresPerSecond,
                    };

                    // Each quality section is optional, and when it is absent the matching fields
                    // keep their defaults. When present it is indexed with the same j, so it needs
                    // at least NumCells entries per beam.
                    if (CorrelationMagnitudeDataSentence != null)
                    {
                        cell.CM1 = CorrelationMagnitudeDataSentence.Field1[j];
                        cell.CM2 = CorrelationMagnitudeDataSentence.Field2[j];
                        cell.CM3 = CorrelationMagnitudeDataSentence.Field3[j];
                        cell.CM4 = CorrelationMagnitudeDataSentence.Field4[j];

                    }

                    if (EchoIntensityDataSentence != null)
                    {
                        cell.EI1 = EchoIntensityDataSentence.Field1[j];
                        cell.EI2 = EchoIntensityDataSentence.Field2[j];
                        cell.EI3 = EchoIntensityDataSentence.Field3[j];
                        cell.EI4 = EchoIntensityDataSentence.Field4[j];
                    }

                    if (PercentGoodDataSentence != null)
                    {
                        cell.PG1 = PercentGoodDataSentence.Field1[j];
                        cell.PG2 = PercentGoodDataSentence.Field2[j];
                        cell.PG3 = PercentGoodDataSentence.Field3[j];
                        cell.PG4 = PercentGoodDataSentence.Field4[j];
                    }

                    depthCells.Add(cell);
                }
            }

            // Orientation comes from the up-facing flag in the fixed leader's configuration;
            // depth, heading, pitch and roll come from the variable leader.
            return new AdcpProfileSection
            {
                RecordingTime = VarLeaderSentence.RecordingTime.DateTime,
                CoordinateSystem = FixLeaderSentence.CoordSystemParms,
                Orientation = FixLeaderSentence.AdcpConfig.HasFlag(AdcpConfiguration.UpFacingBeam) ? Orientation.UpFacing : Orientation.DownFacing,
                Depth = VarLeaderSentence.Depth.Metres,
                Heading = VarLeaderSentence.Heading.DecimalDegrees,
                Pitch = VarLeaderSentence.Pitch.DecimalDegrees,
                Roll = VarLeaderSentence.Roll.DecimalDegrees,
                DepthCells = depthCells
            };
        }

        #endregion helper methods
    }
}
