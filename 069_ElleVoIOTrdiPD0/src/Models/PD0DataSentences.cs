/*
 * Parses little-endian byte blocks into data-sentence objects for per-cell velocities, per-cell
 * quality bytes and bottom tracking. Each parsing constructor reads a two-byte ID from offset 0
 * and then fixed-offset fields after it, converting raw counts to units (mm/s to m/s, cm to m).
 * The coordinate system passed in at construction is stored and later decides, in ToObservations,
 * which reference frame and which observation types are produced. The plain internal types and
 * flag enums describe raw record layouts and configuration bit patterns.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.TrdiPd0.Models
{


    /// <summary>
    /// Holds four velocity components per depth cell plus their averages over valid cells; the
    /// attributes declare the sentence name and the horizontal and vertical velocity observation
    /// types it can yield.
    /// </summary>
    [DataSentenceDescriptor("PD0Velocity")]
    [ObservationTypes(
        ObservationType.VelocityHorizontal
        | ObservationType.VelocityVertical)]
    public class VelocityDataSentence : DataSentence
    {
        #region Constructor(s)

        /// <summary>
        /// Builds an empty sentence sized for 30 cells: each array holds default Speed values, the
        /// averages are default-constructed, and CoordSysType stays at its default.
        /// </summary>
        public VelocityDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            NumCells = 30;

            Velocity1 = new Speed[NumCells];
            Velocity2 = new Speed[NumCells];
            Velocity3 = new Speed[NumCells];
            Velocity4 = new Speed[NumCells];
            AvgVelocity1 = new Speed();
            AvgVelocity2 = new Speed();
            AvgVelocity3 = new Speed();
            AvgVelocity4 = new Speed();

            NumCells = NumCells;
        }

        /// <summary>
        /// Each cell i takes 8 bytes starting at 2 + 8i, holding four little-endian signed 16-bit
        /// values in mm/s after the 2-byte ID. The read bound comes from numCells, so byteArray
        /// must hold at least 2 + 8*numCells bytes or indexing throws; for example, 30 cells need
        /// 242 bytes.
        /// </summary>
        public VelocityDataSentence(
            TimeSpan systemTime, byte[] byteArray, int len,
            int numCells, CoordinateSystemType coordSysType)
            : base(systemTime)
        {
            NumCells = numCells;
            CoordSysType = coordSysType;

            Velocity1 = new Speed[numCells];
            Velocity2 = new Speed[numCells];
            Velocity3 = new Speed[numCells];
            Velocity4 = new Speed[numCells];

            NumCells = numCells;
            // Low byte first: bytes 0x34, 0x12 give ID 0x1234 = 4660. Shift binds tighter than |,
            // so this reads as byteArray[0] | (byteArray[1] << 8).
            Id = Convert.ToUInt16(byteArray[0] | byteArray[1] << 8);
            for (var i = 0; i < numCells; i++)
            {
                // The Int16 cast reinterprets the 16-bit pattern as signed, so bytes 0x18, 0xFC
                // give 0xFC18 = -1000, that is -1.0 m/s; without the cast the same bytes would
                // read as 64536.
                Velocity1[i] = Speed.FromMetersPerSecond(
                    (Int16)(byteArray[2 + (i * 8)] | byteArray[3 + (i * 8)] << 8) * 0.001);
                Velocity2[i] = Speed.FromMetersPerSecond(
                    (Int16)(byteArray[4 + (i * 8)] | byteArray[5 + (i * 8)] << 8) * 0.001);
                Velocity3[i] = Speed.FromMetersPerSecond(
                    (Int16)(byteArray[6 + (i * 8)] | byteArray[7 + (i * 8)] << 8) * 0.001);
                Velocity4[i] = Speed.FromMetersPerSecond(
                    (Int16)(byteArray[8 + (i * 8)] | byteArray[9 + (i * 8)] << 8) * 0.001);

                // Any component below -32 m/s invalidates the whole cell. Only raw values from
                // -32768 to -32001 get there, because the Int16 range scaled by 0.001 spans
                // -32.768 to 32.767 m/s; for example, raw 0x8000 gives -32.768 m/s and sets all
                // four components of that cell to Speed.Invalid.
                if (Velocity1[i] < Speed.FromMetersPerSecond(-32.0)
                    || Velocity2[i] < Speed.FromMetersPerSecond(-32.0)
                    || Velocity3[i] < Speed.FromMetersPerSecond(-32.0)
                    || Velocity4[i] < Speed.FromMetersPerSecond(-32.0))
                {
                    Velocity1[i] = Velocity2[i] = Velocity3[i] = Velocity4[i]
                        = Speed.Invalid;
                }
            }

            // Cells are invalidated as a whole, so checking Velocity1 alone stands in for all four
            // arrays. Averages use valid cells only: cells at 0.2 and 0.4 m/s plus one invalid
            // cell give 0.3 m/s. The guard matters because Average throws on an empty sequence.
            if (Velocity1.Any(s => s.IsValid))
            {
                AvgVelocity1 = Speed.FromMetersPerSecond(
                    Velocity1.Where(s => s.IsValid)
                    .Select(s => s.MetresPerSecond).Average());

                AvgVelocity2 = Speed.FromMetersPerSecond(
                    Velocity2.Where(s => s.IsValid)
                    .Select(s => s.MetresPerSecond).Average());

                AvgVelocity3 = Speed.FromMetersPerSecond(
                    Velocity3.Where(s => s.IsValid)
                    .Select(s => s.MetresPerSecond).Average());

                AvgVelocity4 = Speed.FromMetersPerSecond(
                    Velocity4.Where(s => s.IsValid)
                    .Select(s => s.MetresPerSecond).Average());
            }
            else
            {
                // No valid cell, including numCells of 0, leaves every average as Speed.Invalid
                // rather than zero.
                AvgVelocity1 = Speed.Invalid;
                AvgVelocity2 = Speed.Invalid;
                AvgVelocity3 = Speed.Invalid;
                AvgVelocity4 = Speed.Invalid;
            }
        }

        #endregion

        #region Public Properties


        /// <summary>
        /// Creates a new view model wrapping this instance on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel =>
            new TrdiPD0.ViewModels.VelocityDataSentenceViewModel(this);

        /// <summary>
        /// Cell count; it fixes the length of each Velocity array.
        /// </summary>
        public int NumCells
        {
            get;
            protected set;
        }


        public UInt16 Id
        {
            get;
            protected set;
        }


        /// <summary>
        /// Per-cell components in m/s, indexed by cell; an invalidated cell has Speed.Invalid in
        /// all four arrays at the same index.
        /// </summary>
        public Speed[] Velocity1
        {
            get;
            protected set;
        }
        public Speed[] Velocity2
        {
            get;
            protected set;
        }
        public Speed[] Velocity3
        {
            get;
            protected set;
        }
        public Speed[] Velocity4
        {
            get;
            protected set;
        }

        /// <summary>
        /// Mean of the valid cells in Velocity1, or Speed.Invalid when none is valid; the other
        /// three averages follow the same rule for their arrays.
        /// </summary>
        public Speed AvgVelocity1
        {
            get;
            protected set;
        }

        public Speed AvgVelocity2
        {
            get;
            protected set;
        }

        public Speed AvgVelocity3
        {
            get;
            protected set;
        }

        public Speed AvgVelocity4
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set only by the parsing constructor and read by ToObservations to pick the horizontal
        /// reference frame.
        /// </summary>
        public CoordinateSystemType CoordSysType
        {
            get;
            protected set;
        }

        #endregion

        #region Method overrides

        /// <summary>
        /// Builds one horizontal and one vertical velocity observation from the averages, both
        /// stamped with ActualSystemTime.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            // Instrument is the default frame; only Earth coordinates switch it to World.
            var horzRefFrame = ReferenceFrame.Instrument;
            if (CoordSysType == CoordinateSystemType.Earth)
            {
                horzRefFrame = ReferenceFrame.World;
            }

            return new List<Observation>
            {
                new VelocityHorizontalObservation(ActualSystemTime,
                    horzRefFrame,
                    AvgVelocity1,
                    AvgVelocity2,
                    AvgVelocity4,
                    AvgVelocity4),
                new VelocityVerticalObservation(ActualSystemTime,
                    AvgVelocity3,
                    AvgVelocity4)
            }; 
        }

        #endregion
    }


    /// <summary>
    /// Stores four raw bytes per cell, with no unit conversion.
    /// </summary>
    public class CellQaDataSentence : DataSentence
    {
        #region Constructor(s)

        /// <summary>
        /// Empty 30-cell sentence; new byte arrays start with every field byte at zero.
        /// </summary>
        public CellQaDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            NumCells = 30;

            Field1 = new byte[NumCells];
            Field2 = new byte[NumCells];
            Field3 = new byte[NumCells];
            Field4 = new byte[NumCells];
        }

        /// <summary>
        /// Each cell i occupies 4 bytes at 2 + 4i, one per field, after the 2-byte ID; cell 1, for
        /// example, reads bytes 6 to 9. byteArray needs at least 2 + 4*numCells bytes.
        /// </summary>
        public CellQaDataSentence(TimeSpan systemTime, byte[] byteArray, int len, int numCells)
            : base(systemTime)
        {
            NumCells = numCells;

            Field1 = new byte[numCells];
            Field2 = new byte[numCells];
            Field3 = new byte[numCells];
            Field4 = new byte[numCells];

            Id = Convert.ToUInt16(byteArray[0] | byteArray[1] << 8);

            for (var i = 0; i < numCells; i++)
            {
                Field1[i] = byteArray[2 + (i * 4)];
                Field2[i] = byteArray[3 + (i * 4)];
                Field3[i] = byteArray[4 + (i * 4)];
                Field4[i] = byteArray[5 + (i * 4)];
            }
        }

        #endregion

        #region Public Properties

        public int NumCells
        {
            get;
            protected set;
        }

        public UInt16 Id
        {
            get;
            protected set;
        }

        public byte[] Field1
        {
            get;
            protected set;
        }
        public byte[] Field2
        {
            get;
            protected set;
        }
        public byte[] Field3
        {
            get;
            protected set;
        }
        public byte[] Field4
        {
            get;
            protected set;
        }

        #endregion
    }


    /// <summary>
    /// Raw bottom-track layout as plain public fields with unconverted integer values, including
    /// per-beam arrays and a separate water-layer group.
    /// </summary>
    internal class BottomTrackType
    {
        public UInt16 ID;
        public UInt16 PingsPerEnsemble;
        public UInt16 EnsembleDelay;
        public byte CorrelationMin;
        public byte AmplititudeMin;
        public byte PctGoodMin;
        public byte BTMode;
        public UInt16 ErrVelocityMax;

        public UInt16 NSearchPings;
        public UInt16 NTrackPings;
        public UInt16[] Range;
        public Int16[] Velocity;
        public byte[] Correlation;
        public byte[] Amplititude;
        public byte[] PctGood;

        public UInt16 WaterLayerMin;
        public UInt16 WaterLayerNear;
        public UInt16 WaterLayerFar;
        public Int16[] WVelocity;
        public byte[] WCorrelation;
        public byte[] WAmplititude;
        public byte[] WPctGood;

        public UInt16 MaxTrackingDepth;
        public byte[] Amp;
        public byte Gain;
        public byte[] RangeMSB;

    }


    /// <summary>
    /// Parses one bottom-track record into per-beam ranges, velocities and quality bytes, plus
    /// setup and reference-layer values; the attributes list speed and both velocity observation
    /// types.
    /// </summary>
    [DataSentenceDescriptor("PD0BottomTrack")]
    [ObservationTypes(
        ObservationType.Speed
        | ObservationType.VelocityHorizontal
        | ObservationType.VelocityVertical)]
    public class BottomTrackDataSentence : DataSentence
    {
        /// <summary>
        /// Reads fixed offsets from 0 through 76, so byteArray needs at least 77 bytes; bytes 12 to
        /// 15 are not read. Every multi-byte field is little-endian.
        /// </summary>
        public BottomTrackDataSentence(TimeSpan systemTime, byte[] byteArray, int len,
            CoordinateSystemType coordSysType)
            : base(systemTime)
        {
            CoordSysType = coordSysType;

            Id = Convert.ToUInt16(byteArray[0] | byteArray[1] << 8);
            PingsPerEnssemble = Convert.ToUInt16(byteArray[2] | byteArray[3] << 8);
            DelayBeforeReacquire = Convert.ToUInt16(byteArray[4] | byteArray[5] << 8);
            MinimumCorrelationMagnitude = byteArray[6];
            MinimumEvaluationAmplitude = byteArray[7];
            GdMinimum = byteArray[8];
            BMBTMode = byteArray[9];
            // Unsigned mm/s, so raw 0x03E8 (1000) gives 1.0 m/s, and the value can never be
            // negative.
            BMBTErrVelMax = Speed.FromMetersPerSecond(
                Convert.ToUInt16(byteArray[10] | byteArray[11] << 8) * 0.001);

            // Ranges are unsigned centimetres: raw 10000 gives 100.0 m. Dividing by 100.0 keeps
            // the result in floating point, whereas /100 on the ushort would truncate.
            Beam1Range = Length.FromMetres(
                Convert.ToUInt16(byteArray[16] | byteArray[17] << 8) / 100.0);
            Beam2Range = Length.FromMetres(
                Convert.ToUInt16(byteArray[18] | byteArray[19] << 8) / 100.0);
            Beam3Range = Length.FromMetres(
                Convert.ToUInt16(byteArray[20] | byteArray[21] << 8) / 100.0);
            Beam4Range = Length.FromMetres(
                Convert.ToUInt16(byteArray[22] | byteArray[23] << 8) / 100.0);

            // Signed like the per-cell velocities: the Int16 cast makes 0xFF9C read as -100, that
            // is -0.1 m/s. Unlike VelocityDataSentence, no value here is replaced with
            // Speed.Invalid.
            Beam1Velocity = Speed.FromMetersPerSecond(
                (Int16)(byteArray[24] | byteArray[25] << 8) * 0.001);
            Beam2Velocity = Speed.FromMetersPerSecond(
                (Int16)(byteArray[26] | byteArray[27] << 8) * 0.001);
            Beam3Velocity = Speed.FromMetersPerSecond(
                (Int16)(byteArray[28] | byteArray[29] << 8) * 0.001);
            Beam4Velocity = Speed.FromMetersPerSecond(
                (Int16)(byteArray[30] | byteArray[31] << 8) * 0.001);

            // Bytes 32 to 43 hold per-beam bytes in beam order, four each, stored raw:
            // correlation, then amplitude, then percent good.
            Beam1CorrelationMagnitude = byteArray[32];
            Beam2CorrelationMagnitude = byteArray[33];
            Beam3CorrelationMagnitude = byteArray[34];
            Beam4CorrelationMagnitude = byteArray[35];
            Beam1EvaluationAmplitude = byteArray[36];
            Beam2EvaluationAmplitude = byteArray[37];
            Beam3EvaluationAmplitude = byteArray[38];
            Beam4EvaluationAmplitude = byteArray[39];
            Beam1BTPercentGood = byteArray[40];
            Beam2BTPercentGood = byteArray[41];
            Beam3BTPercentGood = byteArray[42];
            Beam4BTPercentGood = byteArray[43];

            // The reference-layer bounds are kept as raw unsigned counts, with no unit conversion.
            RefLayerMinBL = Convert.ToUInt16(byteArray[44] | byteArray[45] << 8);
            RefLayerNearBL = Convert.ToUInt16(byteArray[46] | byteArray[47] << 8);
            RefLayerFarBL = Convert.ToUInt16(byteArray[48] | byteArray[49] << 8);

            // These reference-layer velocities are signed mm/s, like the beam velocities above.
            // So 0xFFFF reads as -0.001 m/s.
            Beam1RefLayerVel = Speed.FromMetersPerSecond(
                (Int16)(byteArray[50] | byteArray[51] << 8) * 0.001);
            Beam2RefLayerVel = Speed.FromMetersPerSecond(
                (Int16)(byteArray[52] | byteArray[53] << 8) * 0.001);
            Beam3RefLayerVel = Speed.FromMetersPerSecond(
                (Int16)(byteArray[54] | byteArray[55] << 8) * 0.001);
            Beam4RefLayerVel = Speed.FromMetersPerSecond(
                (Int16)(byteArray[56] | byteArray[57] << 8) * 0.001);

            // Bytes 58 to 69 repeat the correlation, amplitude and percent-good pattern, this time
            // for the reference layer.
            Beam1RefCorr = byteArray[58];
            Beam2RefCorr = byteArray[59];
            Beam3RefCorr = byteArray[60];
            Beam4RefCorr = byteArray[61];
            Beam1RefInt = byteArray[62];
            Beam2RefInt = byteArray[63];
            Beam3RefInt = byteArray[64];
            Beam4RefInt = byteArray[65];
            Beam1ReferencePercentGood = byteArray[66];
            Beam2ReferencePercentGood = byteArray[67];
            Beam3ReferencePercentGood = byteArray[68];
            Beam4ReferencePercentGood = byteArray[69];

            // Scaled by tenths: raw 2000 gives 200.0 m through the floating-point /10.0.
            BTMaxDepth = Length.FromMetres(
                Convert.ToUInt16(byteArray[70] | byteArray[71] << 8) / 10.0);

            // Bytes 72 to 75 are per-beam RSSI amplitudes; byte 76, the gain, is the last byte
            // read.
            Beam1RSSIAmp = byteArray[72];
            Beam2RSSIAmp = byteArray[73];
            Beam3RSSIAmp = byteArray[74];
            Beam4RSSIAmp = byteArray[75];
            Gain = byteArray[76];
        }

        #region Public Properties

        /// <summary>
        /// This is the only property here with a protected setter; the rest are publicly settable.
        /// It alone selects the branch in ToObservations.
        /// </summary>
        public CoordinateSystemType CoordSysType
        {
            get;
            protected set;
        }

        public UInt16 Id
        {
            get;
            set;
        }

        public UInt16 PingsPerEnssemble
        {
            get;
            set;
        }

        public UInt16 DelayBeforeReacquire
        {
            get;
            set;
        }

        public byte MinimumCorrelationMagnitude
        {
            get;
            set;
        }

        public byte MinimumEvaluationAmplitude
        {
            get;
            set;
        }

        public byte GdMinimum
        {
            get;
            set;
        }

        public byte BMBTMode
        {
            get;
            set;
        }

        public Speed BMBTErrVelMax
        {
            get;
            set;
        }

        public Length Beam1Range
        {
            get;
            set;
        }
        public Length Beam2Range
        {
            get;
            set;
        }
        public Length Beam3Range
        {
            get;
            set;
        }
        public Length Beam4Range
        {
            get;
            set;
        }

        public Speed Beam1Velocity
        {
            get;
            set;
        }

        public Speed Beam2Velocity
        {
            get;
            set;
        }

        public Speed Beam3Velocity
        {
            get;
            set;
        }

        public Speed Beam4Velocity
        {
            get;
            set;
        }

        public byte Beam1CorrelationMagnitude
        {
            get;
            set;
        }

        public byte Beam2CorrelationMagnitude
        {
            get;
            set;
        }

        public byte Beam3CorrelationMagnitude
        {
            get;
            set;
        }

        public byte Beam4CorrelationMagnitude
        {
            get;
            set;
        }

        public byte Beam1EvaluationAmplitude
        {
            get;
            set;
        }

        public byte Beam2EvaluationAmplitude
        {
            get;
            set;
        }

        public byte Beam3EvaluationAmplitude
        {
            get;
            set;
        }

        public byte Beam4EvaluationAmplitude
        {
            get;
            set;
        }

        public byte Beam1BTPercentGood
        {
            get;
            set;
        }

        public byte Beam2BTPercentGood
        {
            get;
            set;
        }

        public byte Beam3BTPercentGood
        {
            get;
            set;
        }

        public byte Beam4BTPercentGood
        {
            get;
            set;
        }

        public UInt16 RefLayerMinBL
        {
            get;
            set;
        }

        public UInt16 RefLayerNearBL
        {
            get;
            set;
        }

        public UInt16 RefLayerFarBL
        {
            get;
            set;
        }

        public Speed Beam1RefLayerVel
        {
            get;
            set;
        }

        public Speed Beam2RefLayerVel
        {
            get;
            set;
        }

        public Speed Beam3RefLayerVel
        {
            get;
            set;
        }

        public Speed Beam4RefLayerVel
        {
            get;
            set;
        }

        public byte Beam1RefCorr
        {
            get;
            set;
        }

        public byte Beam2RefCorr
        {
            get;
            set;
        }

        public byte Beam3RefCorr
        {
            get;
            set;
        }

        public byte Beam4RefCorr
        {
            get;
            set;
        }

        public byte Beam1RefInt
        {
            get;
            set;
        }

        public byte Beam2RefInt
        {
            get;
            set;
        }

        public byte Beam3RefInt
        {
            get;
            set;
        }

        public byte Beam4RefInt
        {
            get;
            set;
        }

        public byte Beam1ReferencePercentGood
        {
            get;
            set;
        }

        public byte Beam2ReferencePercentGood
        {
            get;
            set;
        }
        public byte Beam3ReferencePercentGood
        {
            get;
            set;
        }

        public byte Beam4ReferencePercentGood
        {
            get;
            set;
        }

        public Length BTMaxDepth
        {
            get;
            set;
        }

        public byte Beam1RSSIAmp
        {
            get;
            set;
        }

        public byte Beam2RSSIAmp
        {
            get;
            set;
        }

        public byte Beam3RSSIAmp
        {
            get;
            set;
        }

        public byte Beam4RSSIAmp
        {
            get;
            set;
        }

        public byte Gain
        {
            get;
            set;
        }
        #endregion



        #region DataSentence Overrides

        /// <summary>
        /// Creates a new view model wrapping this instance on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel =>
            new TrdiPD0.ViewModels.BottomTrackDataSentenceViewModel(this);


        /// <summary>
        /// The result follows CoordSysType. Earth yields one world-frame horizontal velocity, Beam
        /// yields four speeds in beam order, and Instrument or Ship yield an instrument-frame
        /// horizontal plus a vertical velocity. Any other value yields an empty list, so callers
        /// must handle receiving no observations.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            if (CoordSysType == CoordinateSystemType.Earth)
            {
                return new List<Observation>
                {
                    new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.World,
                        Beam1Velocity, Beam2Velocity, Beam4Velocity, Beam4Velocity),
                };
            }
            else if (CoordSysType == CoordinateSystemType.Beam)
            {
                // Beam-coordinate velocities are not combined; each beam becomes its own speed
                // observation.
                return new List<Observation>
                {
                    new SpeedObservation( ActualSystemTime, Beam1Velocity ),
                    new SpeedObservation( ActualSystemTime, Beam2Velocity ),
                    new SpeedObservation( ActualSystemTime, Beam3Velocity ),
                    new SpeedObservation( ActualSystemTime, Beam4Velocity ),
                };
            }
            else if (CoordSysType == CoordinateSystemType.Instrument
                || CoordSysType == CoordinateSystemType.Ship)
            {
                // Instrument and Ship share one branch and both map to the Instrument reference
                // frame.
                return new List<Observation>
                {
                    new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.Instrument,
                        Beam1Velocity, Beam2Velocity, Beam4Velocity, Beam4Velocity),
                    new VelocityVerticalObservation(ActualSystemTime, Beam3Velocity, Beam4Velocity),
                };
            }
            else
            {
                // An unhandled coordinate system returns an empty list rather than throwing.
                return new List<Observation>();
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs an ID with signed 16-bit samples; the next few types pair an ID with a data array in
    /// the same way, using either bytes or Int16 values.
    /// </summary>
    internal class OneBeamShortType
    {
        public UInt16 ID;
        public Int16[] Data;
    }

    internal class OneBeamUcharType
    {
        public ushort ID;
        public byte[] Data;
    }

    internal class IntStructType
    {
        public ushort ID;
        public Int16[] Data;
    }

    internal class ByteStructType
    {
        public UInt16 ID;
        public byte[] Data;
    }

    internal class AmbientType
    {
        public ushort ID;
        public byte[] Data;
    }

    /// <summary>
    /// Private fields only, so nothing outside this class can read or set them.
    /// </summary>
    internal class T01Type
    {
        private UInt16 ID;
        private UInt16 UaH;
        private UInt16 UaL;
        private UInt16 AmbBitsPerBin;
        private UInt16 AmbTrys;
        private UInt16 AmbNBins;
        private Int16[] AmbBinNum;
        private Int16[] Est;
        /// <summary>
        /// A jagged array: each row is a separate UInt16[] whose length is set independently.
        /// </summary>
        private UInt16[][] WAutoCor;
        private byte SysFreq;
        private byte SampRate;
    }

    internal class T02Type
    {
        private UInt16 ID;
        private byte DAC;
    }

    internal class T03Type
    {
        private UInt16 ID;
        private UInt16 RSSIBinLen;
        private UInt16 RSSIBins;
        private byte RSSI;
        private UInt16 AutoCor;
        private Int16 Est;
        private UInt16 Amb;
        private byte SysFreq;
        private byte SampRate;
        private byte MLen;
        private UInt16 XmtSamples;
        private UInt16 FirstBin;
        private UInt16 LastBin;
        /// <summary>
        /// A 64-bit unsigned value, the only field wider than 16 bits in this type.
        /// </summary>
        private UInt64 BM6Depth;
        private UInt16 BM6Ta;
    }




    /// <summary>
    /// Angle15E is zero, so HasFlag(Angle15E) is true for every value; the 15-degree case must be
    /// found by ruling out the other angle values.
    /// </summary>
    [Flags]
    public enum BeamConfig
    {
        Angle15E = 0b_0000_0000_0000_0000_0000_0000_0000_0000,
        Angle20E = 0b_0000_0000_0000_0000_0000_0000_0000_0001,
        Angle30E = 0b_0000_0000_0000_0000_0000_0000_0001_0000,
        Config4Beam = 0b_0000_0001_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// This value includes the Config4Beam bit (bit 24), and Config5BeamJanus2Demod includes
        /// both, so HasFlag(Config4Beam) is true for all three values. Test the most specific value
        /// first.
        /// </summary>
        Config5BeamJanusDemod = 0b_0000_0001_0000_0001_0000_0000_0000_0000,
        Config5BeamJanus2Demod = 0b_0001_0001_0001_0001_0000_0000_0000_0000
    };



    /// <summary>
    /// Freq75Khz and SensorConfig1 are zero. Freq600Khz is the union of the Freq150Khz and
    /// Freq300Khz bits, and Freq2400Khz is the union of Freq150Khz and Freq1200Khz. Frequency must
    /// therefore be read by masking bits 0, 4 and 8 and comparing the result, not by HasFlag.
    /// </summary>
    [Flags]
    public enum AdcpConfiguration
    {
        Freq75Khz = 0,
        Freq150Khz = 0b_0000_0000_0000_0000_0000_0000_0000_0001,
        Freq300Khz = 0b_0000_0000_0000_0000_0000_0000_0001_0000,
        Freq600Khz = 0b_0000_0000_0000_0000_0000_0000_0001_0001,
        Freq1200Khz = 0b_0000_0000_0000_0000_0000_0001_0000_0000,
        Freq2400Khz = 0b_0000_0000_0000_0000_0000_0001_0000_0001,
        ConvexBeam = 0b_0000_0000_0000_0000_0001_0000_0000_0000,
        SensorConfig1 = 0b_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// SensorConfig2 (bit 16) and SensorConfig3 (bit 20) use separate bits; a value with
        /// neither bit set matches SensorConfig1.
        /// </summary>
        SensorConfig2 = 0b_0000_0000_0000_0001_0000_0000_0000_0000,
        SensorConfig3 = 0b_0000_0000_0001_0000_0000_0000_0000_0000,
        XdrHdAttached = 0b_0000_0001_0000_0000_0000_0000_0000_0000,
        UpFacingBeam = 0b_0001_0000_0000_0000_0000_0000_0000_0000,
    }

    /// <summary>
    /// Byte-sized, with one distinct bit per sensor, so values combine with | and test with HasFlag
    /// without overlap; bit 7 has no name.
    /// </summary>
    [Flags]
    public enum Sensors : byte
    {
        Temperature = 0b_0000_0001,
        Salinity = 0b_0000_0010,
        Roll = 0b_0000_0100,
        Pitch = 0b_0000_1000,
        Heading = 0b_0001_0000,
        Depth = 0b_0010_0000,
        SpeedOfSound = 0b_0100_0000,
    }
}
