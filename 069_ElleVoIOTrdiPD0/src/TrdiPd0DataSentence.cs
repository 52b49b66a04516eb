using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.TrdiPd0.Models;

namespace ElleVo.IO.TrdiPd0
{
    /// <summary>
    /// This class represents a TeledyneRdi ADCP PD0 File Message .
    /// It also contains all the sub messages in a File message.
    /// </summary>
    [DataSentenceDescriptorAttribute("PD0")]
    public class TrdiPd0DataSentence : DataSentence
    {
        #region Public Enums

        /// <summary>
        /// Possible values in the Data Type field of a File Message.
        /// </summary>
        [Flags]
        public enum TrdiDataTypes
        {
            /// <summary>
            /// Fixed Leader Data
            /// </summary>
            FLdrSelected = 0x0000,

            /// <summary>
            /// Variable Leader Data
            /// </summary>
            VLdrSelected = 0x0080,

            /// <summary>
            /// Velocity Data
            /// </summary>
            VelSelected = 0x0100,

            /// <summary>
            /// Correlation Magnitude Data
            /// </summary>
            CorSelected = 0x0200,

            /// <summary>
            /// Echo Intensity Data
            /// </summary>
            AmpSelected = 0x0300,

            /// <summary>
            /// Percent Good Data
            /// </summary>
            PctSelected = 0x0400,

            /// <summary>
            /// Status Data
            /// </summary>
            SttSelected = 0x0500,

            /// <summary>
            /// Bottom Track Data
            /// </summary>
            BotSelected = 0x0600,

            /// <summary>
            /// Reserved for Firmware Group WorkHorse Country Code
            /// </summary>
            Prm0 = 0x0700,

            /// <summary>
            /// Navigation Data
            /// </summary>
            VelGood = 0x701,

            /// <summary>
            /// Navigation Data
            /// </summary>
            VelSum = 0x702,

            /// <summary>
            /// Navigation Data
            /// </summary>
            VelSumSqr = 0x703,

            /// <summary>
            /// Velocity Data from Multibeam ADCP.
            /// </summary>
            Bm5VelSelected = 0xa00,

            /// <summary>
            /// Correlation Magnitude Data from Multibeam ADCP.
            /// </summary>
            Bm5CorSelected = 0xb00,

            /// <summary>
            /// Echo Intensity Data from Multibeam ADCP.
            /// </summary>
            Bm5AmpSelected = 0xc00,

            /// <summary>
            /// Ambience Data Structure
            /// </summary>
            AmbientData = 0xc02,

            /// <summary>
            /// Percent Good Data from Multibeam ADCP.
            /// </summary>
            Bm5PctSelected = 0xd00,

            /// <summary>
            /// Bottom Track Data from Multibeam ADCP.
            /// </summary>
            Bm5SttSelected = 0xe00,

            /// <summary>
            /// Reserved for Firmware Group WorkHorse Country Code
            /// </summary>
            Prm0_5 = 0x1300
        };

        #endregion Public Enums

        #region Private Fields

        /// <summary>
        /// Built on first access, after the constructor's Decode has filled the sub-sentences.
        /// </summary>
        private readonly Lazy<AdcpProfileSection> lazyVelocityProfileSection;
        /// <summary>
        /// Used only until a fixed leader is decoded, which replaces it with NBins.
        /// </summary>
        private int numCells = 30;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="systemTime">The system time when the data was recieved.</param>
        /// <param name="buffer">The data buffer to decode.</param>
        public TrdiPd0DataSentence(TimeSpan systemTime, byte[] buffer)
            : base(systemTime)
        {
            // Decode the buffer.
            Decode(buffer, buffer.Length);

            // The true flag makes the Lazy thread-safe, so concurrent readers get one shared
            // instance. Sub-sentences assigned through the public setters after the first access
            // do not change the cached profile.
            lazyVelocityProfileSection = new Lazy<AdcpProfileSection>(
                CreateVelocityProfileSection, true);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the fixed leader sub sentence.
        /// </summary>
        public FixLeaderDataSentence FixLeaderSentence { get; set; }

        /// <summary>
        /// Gets the variable leader sub sentence.
        /// </summary>
        public VarLeaderDataSentence VarLeaderSentence { get; set; }

        /// <summary>
        /// Gets the velocity sub sentence.
        /// </summary>
        public VelocityDataSentence VelocityDataSentence { get; set; }

        /// <summary>
        /// Gets the correlation magnitude sub sentence.
        /// </summary>
        public CellQaDataSentence CorrelationMagnitudeDataSentence { get; set; }

        /// <summary>
        /// Gets the echo intensity sub sentence.
        /// </summary>
        public CellQaDataSentence EchoIntensityDataSentence { get; set; }

        /// <summary>
        /// Gets the percent good sub sentence.
        /// </summary>
        public CellQaDataSentence PercentGoodDataSentence { get; set; }

        /// <summary>
        /// Gets the bottom track sub sentence.
        /// </summary>
        public BottomTrackDataSentence BottomTrackDataSentence { get; set; }

        /// <summary>
        /// Gets the common velocity profile section.
        /// </summary>
        public AdcpProfileSection AdcpProfileSection
        {
            // The first call runs CreateVelocityProfileSection; later calls return the cached
            // result, including a cached null.
            get { return lazyVelocityProfileSection.Value; }
        }

        /// <summary>
        /// Gets the view model for this datasentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            // Returns a new view model on every get.
            get { return new ViewModels.TRdiPd0DataSentenceViewModel(this); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Decodes a TrdiPd0 Binary File Message.
        /// </summary>
        /// <param name="byteArray">Byte array with the File Message to decode.</param>
        /// <param name="len">Length of the Byte Array in bytes.</param>
        public void Decode(byte[] byteArray, int len)
        {
            // Start Location for Bytes.
            // StartID + ByteNum + Spare = 6
            int offset = 6;

            // A null buffer, or one shorter than the 6-byte header, returns with every
            // sub-sentence left null.
            if (byteArray == null || byteArray.Length < offset)
                return;

            // Byte 5 holds the count of data types, and each one has a 2-byte offset right after
            // the header. With 6 types, the offsets occupy bytes 6 to 17 and boffset is 18.
            int NDataTypes = byteArray[5];
            int boffset = offset + NDataTypes * 2;

            // The header and the offset table must be present, with at least the fixed leader.
            if (NDataTypes == 0 || boffset > byteArray.Length)
                return;

            int[] data_type = new int[NDataTypes];

            // Copies the header together with the offset table.
            byte[] byteArray1 = new byte[boffset]; // include offsets in header
            Array.Copy(byteArray, byteArray1, boffset);

            // Entry 0 is always decoded as the fixed leader; the ID at that offset is not checked.
            for (int Index = 0; Index < NDataTypes; Index++)
            {
                // Offsets are little-endian and count from the start of byteArray, so they are
                // used directly as indices. Bytes 0x12, 0x00 give 18.
                data_type[Index] = byteArray1[Index * 2 + offset] + byteArray1[Index * 2 + offset + 1] * 256;
            }

            // The fixed leader must lie within the buffer.
            if (data_type[0] + 59 > byteArray.Length)
                return;

            // Create a new byteArray for Fixed Leader
            byteArray1 = new byte[59];

            // Copy the Bytes to this byteArray
            Array.Copy(byteArray, data_type[0], byteArray1, 0, 59);

            // Create the Fixed Leader Message.
            FixLeaderSentence = new FixLeaderDataSentence(ActualSystemTime, byteArray1, 59);

            // Get this for easy access as it need for Velocity and following.
            numCells = FixLeaderSentence.NBins;
            // numCells and coordSystem are taken from this ensemble's fixed leader before the
            // loop, because the velocity, QA and bottom-track decoders need them.
            var coordSystem = FixLeaderSentence.CoordSystemParms;

            // Starts at 1 because entry 0 is already decoded. Each block runs to the next offset.
            // The last block runs to len minus 2, so the final two bytes are excluded: with len
            // 800 and a last offset of 700, nLen is 98.
            for (int Index = 1; Index < NDataTypes; Index++)
            {
                // Get Location for this Data Type
                int iLoc = data_type[Index];

                // Set the length of bytes for this sub messages.
                // Sub-Message
                int nLen = Index == NDataTypes - 1 ? (len - 2) - data_type[Index] : data_type[Index + 1] - data_type[Index];

                // Skip sub messages that do not lie within the buffer.
                if (iLoc + 2 > byteArray.Length || nLen < 0 || iLoc + nLen > byteArray.Length)
                    continue;

                // Cast the DataTypes.
                var Id = (TrdiDataTypes)(byteArray[data_type[Index]] +
                                   byteArray[data_type[Index] + 1] * 256);

                // Select the sub messages to process.
                switch (Id)
                {
                    // A second fixed leader or an ambient block is read past without decoding.
                    case TrdiDataTypes.FLdrSelected:  // Fixed Leader Selected
                        break;
                    case TrdiDataTypes.AmbientData:
                        break;
                    case TrdiDataTypes.VLdrSelected:  // Variable Leader Selected
                        // The variable leader decoder reads the first 42 bytes.
                        if (nLen < 42)
                            continue;

                        // Each block is copied with its 2-byte ID at index 0, because the
                        // sub-sentence constructors read the ID from bytes 0 and 1.
                        var byteArrayVariableLeader = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayVariableLeader, 0, nLen);

                        // Create and save the Variable Leader Message.
                        VarLeaderSentence = new VarLeaderDataSentence(ActualSystemTime, byteArrayVariableLeader, nLen);
                        break;
                    case TrdiDataTypes.VelSelected:

                        // A repeated data type replaces the sub-sentence decoded earlier in this
                        // ensemble.
                        var byteArrayVel = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayVel, 0, nLen);

                        // Create and save the Velocity Message.
                        VelocityDataSentence = new VelocityDataSentence(ActualSystemTime, byteArrayVel, nLen, numCells, coordSystem);
                        break;
                    // Correlation, echo intensity and percent good all decode through
                    // CellQaDataSentence. Only the property that receives the result differs.
                    case TrdiDataTypes.CorSelected:  // Correlation Magnitude Selected

                        var byteArrayCor = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayCor, 0, nLen);

                        // Create and save the Correlation Magnitude Message.
                        CorrelationMagnitudeDataSentence = new CellQaDataSentence(ActualSystemTime, byteArrayCor, nLen, numCells);
                        break;
                    case TrdiDataTypes.AmpSelected: // Echo Intensity Selected

                        var byteArrayAmp = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayAmp, 0, nLen);

                        // Create and save the Echo Intensity Message.
                        EchoIntensityDataSentence = new CellQaDataSentence(ActualSystemTime, byteArrayAmp, nLen, numCells);
                        break;
                    case TrdiDataTypes.PctSelected:  // Percent Good Selected

                        var byteArrayPct = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayPct, 0, nLen);

                        // Create and save the Percent Good Message.
                        PercentGoodDataSentence = new CellQaDataSentence(ActualSystemTime, byteArrayPct, nLen, numCells);
                        break;
                    // Status data is skipped. Because the switch is the last statement in the
                    // loop, continue and break have the same effect here.
                    case TrdiDataTypes.SttSelected:  // Status Selected.
                        continue;
                    case TrdiDataTypes.BotSelected:  // Bottom Track Selected

                        var byteArrayBottom = new byte[nLen];

                        // Copy the Bytes to this byteArray
                        Array.Copy(byteArray, iLoc, byteArrayBottom, 0, nLen);

                        // Create and save the Bottom Track Message.
                        BottomTrackDataSentence = new BottomTrackDataSentence(ActualSystemTime, byteArrayBottom, nLen, coordSystem);
                        break;
                    // Unrecognised IDs are skipped, including the multibeam and navigation types
                    // declared in TrdiDataTypes.
                    default:    // Not supported.
                        continue;
                }
            }
        }

        #endregion Public Methods

        #region Private Method

        /// <summary>
        /// Returns null unless both velocity and variable leader are present. When Decode fills the
        /// sentence, both are set only after the fixed leader, so FixLeaderSentence is then
        /// non-null.
        /// </summary>
        private AdcpProfileSection CreateVelocityProfileSection()
        {
            if (VelocityDataSentence == null || VarLeaderSentence == null)
                return null;

            var depthCells = new List<DepthCell>();
            var firstCell = (float)FixLeaderSentence.DistanceToBin1Middle.Metres;
            for (int cellCount = 0; cellCount < VelocityDataSentence.NumCells; cellCount++)
            {
                // A cell is kept only if all four beams are valid. Dropped cells leave no gap in
                // the list, but DepthOffset still uses the original index. With 1.76 m to bin 1
                // and 4.00 m bins, cell 2 lies at 9.76 m.
                if (VelocityDataSentence.Velocity1[cellCount].IsValid &&
                    VelocityDataSentence.Velocity2[cellCount].IsValid &&
                    VelocityDataSentence.Velocity3[cellCount].IsValid &&
                    VelocityDataSentence.Velocity4[cellCount].IsValid)
                {
                    var cell = new DepthCell
                    {
                        DepthOffset = firstCell + cellCount * (float)FixLeaderSentence.BinLength.Metres,
                        Vel1 = (float)VelocityDataSentence.Velocity1[cellCount].MetresPerSecond,
                        Vel2 = (float)VelocityDataSentence.Velocity2[cellCount].MetresPerSecond,
                        Vel3 = (float)VelocityDataSentence.Velocity3[cellCount].MetresPerSecond,
                        Vel4 = (float)VelocityDataSentence.Velocity4[cellCount].MetresPerSecond
                    };

                    // The QA arrays are indexed by the same cell number as velocity. A QA block
                    // that is absent leaves those fields at their defaults.
                    if (CorrelationMagnitudeDataSentence != null)
                    {
                        cell.CM1 = CorrelationMagnitudeDataSentence.Field1[cellCount];
                        cell.CM2 = CorrelationMagnitudeDataSentence.Field2[cellCount];
                        cell.CM3 = CorrelationMagnitudeDataSentence.Field3[cellCount];
                        cell.CM4 = CorrelationMagnitudeDataSentence.Field4[cellCount];
                    }

                    if (EchoIntensityDataSentence != null)
                    {
                        cell.EI1 = EchoIntensityDataSentence.Field1[cellCount];
                        cell.EI2 = EchoIntensityDataSentence.Field2[cellCount];
                        cell.EI3 = EchoIntensityDataSentence.Field3[cellCount];
                        cell.EI4 = EchoIntensityDataSentence.Field4[cellCount];
                    }

                    if (PercentGoodDataSentence != null)
                    {
                        cell.PG1 = PercentGoodDataSentence.Field1[cellCount];
                        cell.PG2 = PercentGoodDataSentence.Field2[cellCount];
                        cell.PG3 = PercentGoodDataSentence.Field3[cellCount];
                        cell.PG4 = PercentGoodDataSentence.Field4[cellCount];
                    }

                    depthCells.Add(cell);
                }
            }

            // Orientation is UpFacing only when the UpFacingBeam flag is set and DownFacing
            // otherwise. RecordingTime.DateTime throws if the recorded month, day or time fields
            // fall outside DateTime's ranges.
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

        #endregion Private Method
    }
}
