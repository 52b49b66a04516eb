/*
 * Decodes one fixed-layout bottom-track record from a little-endian byte buffer into per-beam
 * properties. It converts raw counts into Length and Speed values as it goes. The constructor does
 * all parsing in one pass, so every property reflects the buffer as it was at construction and
 * nothing reads the buffer again. GetAverageRange and IsValid then work only on those decoded
 * properties, and the ViewModel getter wraps the sentence for display. BottomTrackType sits
 * alongside as a plain holder of public fields with no behaviour.
 */
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Units;
using System;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Trdi.ViewModels;
using System.Linq;

namespace ElleVo.IO.Trdi.Models
{
    /// <summary>
    /// Plain container: every field is public and starts uninitialised, so its arrays stay null
    /// until a caller assigns them.
    /// </summary>
    public class BottomTrackType
    {
        public ushort ID;
        public ushort PingsPerEnsemble;
        public ushort EnsembleDelay;
        public Byte CorrelationMin;
        public Byte AmplititudeMin;
        public Byte PctGoodMin;
        public Byte BTMode;
        public ushort ErrVelocityMax;
        public ushort NSearchPings;
        public ushort NTrackPings;
        public ushort[] Range;
        public short[] Velocity;
        public Byte[] Correlation;
        public Byte[] Amplititude;
        public Byte[] PctGood;
        public ushort WaterLayerMin;
        public ushort WaterLayerNear;
        public ushort WaterLayerFar;
        public short[] WVelocity;
        public Byte[] WCorrelation;
        public Byte[] WAmplititude;
        public Byte[] WPctGood;
        public ushort MaxTrackingDepth;
        public Byte[] Amp;
        public Byte Gain;
        public Byte[] RangeMSB;
    }

    [DataSentenceDescriptor("PD0BottomTrack")]
    public class BottomTrackDataSentence : DataSentence
    {
        /// <summary>
        /// Every offset is fixed, so byteArray must hold at least 77 bytes, since the last read is
        /// index 76; a shorter array throws IndexOutOfRangeException. The coordinate system is
        /// stored as given and is not checked against the buffer.
        /// </summary>
        public BottomTrackDataSentence(TimeSpan systemTime, byte[] byteArray, int len, CoordinateSystemType coordSysType)
            : base(systemTime)
        {
            CoordSysType = coordSysType;
            // Two-byte fields are little-endian: the first byte is the low byte and the second is
            // shifted up 8 bits, e.g. bytes 0x34, 0x12 give 0x1234 = 4660. The result always lies
            // in 0..65535, so Convert.ToUInt16 cannot overflow.
            ID = Convert.ToUInt16((byteArray[0] | ((byteArray[1] << 8))));
            PingsPerEnssemble = Convert.ToUInt16((byteArray[2] | ((byteArray[3] << 8))));
            DelayBeforeReacquire = Convert.ToUInt16((byteArray[4] | ((byteArray[5] << 8))));
            MinimumCorrelationMagnitude = (byteArray[6]);
            MinimumEvaluationAmplitude = (byteArray[7]);
            GdMinimum = (byteArray[8]);
            BMBTMode = (byteArray[9]);
            // The raw value is unsigned millimetres per second, and 0.001 converts it to m/s, e.g.
            // 2000 gives 2.0 m/s.
            BMBTErrVelMax = Speed.FromMetersPerSecond(0.001 * Convert.ToUInt16((byteArray[10] | ((byteArray[11] << 8)))));
            // Beam ranges start at offset 16 and are stored in centimetres, so dividing by 100.0
            // gives metres: bytes 0x10, 0x27 give 10000 cm, which is 100.0 m. A raw range of zero
            // yields a zero Length, which GetAverageRange skips.
            Beam1Range = Length.FromMetres(Convert.ToUInt16((byteArray[16] | ((byteArray[17] << 8)))) / 100.0);
            Beam2Range = Length.FromMetres(Convert.ToUInt16((byteArray[18] | ((byteArray[19] << 8)))) / 100.0);
            Beam3Range = Length.FromMetres(Convert.ToUInt16((byteArray[20] | ((byteArray[21] << 8)))) / 100.0);
            Beam4Range = Length.FromMetres(Convert.ToUInt16((byteArray[22] | ((byteArray[23] << 8)))) / 100.0);

            // Casting to short reads the 16-bit pattern as two's complement before scaling, so
            // bytes 0x18, 0xFC give 0xFC18 = -1000 mm/s = -1.0 m/s. Without the cast the same
            // bytes would read as +64.536 m/s.
            Beam1Velocity = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[24] | ((byteArray[25] << 8))));
            Beam2Velocity = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[26] | ((byteArray[27] << 8))));
            Beam3Velocity = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[28] | ((byteArray[29] << 8))));
            Beam4Velocity = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[30] | ((byteArray[31] << 8))));


            // Single-byte per-beam quality values are kept as raw counts with no scaling.
            // IsCorrelationMagnitudeValid and IsAmplitudeValid compare them against the minimums
            // read from bytes 6 and 7.
            Beam1CorrelationMagnitude = (byteArray[32]);
            Beam2CorrelationMagnitude = (byteArray[33]);
            Beam3CorrelationMagnitude = (byteArray[34]);
            Beam4CorrelationMagnitude = (byteArray[35]);

            Beam1EvaluationAmplitude = (byteArray[36]);
            Beam2EvaluationAmplitude = (byteArray[37]);
            Beam3EvaluationAmplitude = (byteArray[38]);
            Beam4EvaluationAmplitude = (byteArray[39]);

            Beam1BTPercentGood = (byteArray[40]);
            Beam2BTPercentGood = (byteArray[41]);
            Beam3BTPercentGood = (byteArray[42]);
            Beam4BTPercentGood = (byteArray[43]);

            // Reference-layer bounds stay raw unsigned counts, with no unit conversion, unlike the
            // ranges and the maximum depth.
            RefLayerMinBL = Convert.ToUInt16((byteArray[44] | ((byteArray[45] << 8))));
            RefLayerNearBL = Convert.ToUInt16((byteArray[46] | ((byteArray[47] << 8))));
            RefLayerFarBL = Convert.ToUInt16((byteArray[48] | ((byteArray[49] << 8))));

            // These are signed mm/s, like the beam velocities above.
            Beam1RefLayerVel = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[50] | ((byteArray[51] << 8))));
            Beam2RefLayerVel = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[52] | ((byteArray[53] << 8))));
            Beam3RefLayerVel = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[54] | ((byteArray[55] << 8))));
            Beam4RefLayerVel = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[56] | ((byteArray[57] << 8))));

            Beam1RefCorr = (byteArray[58]);
            Beam2RefCorr = (byteArray[59]);
            Beam3RefCorr = (byteArray[60]);
            Beam4RefCorr = (byteArray[61]);

            Beam1RefInt = (byteArray[62]);
            Beam2RefInt = (byteArray[63]);
            Beam3RefInt = (byteArray[64]);
            Beam4RefInt = (byteArray[65]);

            Beam1ReferencePercentGood = (byteArray[66]);
            Beam2ReferencePercentGood = (byteArray[67]);
            Beam3ReferencePercentGood = (byteArray[68]);
            Beam4ReferencePercentGood = (byteArray[69]);

            // Stored in tenths of a metre, so raw 1000 gives 100.0 m; the divisor is 10 here, not
            // the 100 used for the beam ranges.
            BTMaxDepth = Length.FromMetres(Convert.ToUInt16((byteArray[70] | ((byteArray[71] << 8)))) / 10.0);

            Beam1RSSIAmp = (byteArray[72]);
            Beam2RSSIAmp = (byteArray[73]);
            Beam3RSSIAmp = (byteArray[74]);
            Beam4RSSIAmp = (byteArray[75]);

            Gain = (byteArray[76]);
        }

        public CoordinateSystemType CoordSysType { get; protected set; }
        public ushort ID { get; set; }
        public ushort PingsPerEnssemble { get; set; }
        public ushort DelayBeforeReacquire { get; set; }
        public Byte MinimumCorrelationMagnitude { get; set; }
        public Byte MinimumEvaluationAmplitude { get; set; }
        public Byte GdMinimum { get; set; }
        public Byte BMBTMode { get; set; }
        public Speed BMBTErrVelMax { get; set; }

        public Length Beam1Range { get; set; }
        public Length Beam2Range { get; set; }
        public Length Beam3Range { get; set; }
        public Length Beam4Range { get; set; }

        public Speed Beam1Velocity { get; set; }
        public Speed Beam2Velocity { get; set; }
        public Speed Beam3Velocity { get; set; }
        public Speed Beam4Velocity { get; set; }

        public Byte Beam1CorrelationMagnitude { get; set; }
        public Byte Beam2CorrelationMagnitude { get; set; }
        public Byte Beam3CorrelationMagnitude { get; set; }
        public Byte Beam4CorrelationMagnitude { get; set; }

        public Byte Beam1EvaluationAmplitude { get; set; }
        public Byte Beam2EvaluationAmplitude { get; set; }
        public Byte Beam3EvaluationAmplitude { get; set; }
        public Byte Beam4EvaluationAmplitude { get; set; }

        public Byte Beam1BTPercentGood { get; set; }
        public Byte Beam2BTPercentGood { get; set; }
        public Byte Beam3BTPercentGood { get; set; }
        public Byte Beam4BTPercentGood { get; set; }

        public ushort RefLayerMinBL { get; set; }
        public ushort RefLayerNearBL { get; set; }
        public ushort RefLayerFarBL { get; set; }

        public Speed Beam1RefLayerVel { get; set; }
        public Speed Beam2RefLayerVel { get; set; }
        public Speed Beam3RefLayerVel { get; set; }
        public Speed Beam4RefLayerVel { get; set; }

        public Byte Beam1RefCorr { get; set; }
        public Byte Beam2RefCorr { get; set; }
        public Byte Beam3RefCorr { get; set; }
        public Byte Beam4RefCorr { get; set; }

        public Byte Beam1RefInt { get; set; }
        public Byte Beam2RefInt { get; set; }
        public Byte Beam3RefInt { get; set; }
        public Byte Beam4RefInt { get; set; }

        public Byte Beam1ReferencePercentGood { get; set; }
        public Byte Beam2ReferencePercentGood { get; set; }
        public Byte Beam3ReferencePercentGood { get; set; }
        public Byte Beam4ReferencePercentGood { get; set; }

        public Length BTMaxDepth { get; set; }

        public Byte Beam1RSSIAmp { get; set; }
        public Byte Beam2RSSIAmp { get; set; }
        public Byte Beam3RSSIAmp { get; set; }
        public Byte Beam4RSSIAmp { get; set; }

        public Byte Gain { get; set; }

        public Length AverageBeamLength { get; set; }


        /// <summary>
        /// A new view model instance is created on every access rather than cached.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new BottomTrackDataSentenceViewModel(this);
            }
        }

        /// <summary>
        /// Averages only beams whose range is valid and greater than Length.Empty, so a beam with
        /// no detection does not pull the mean down: ranges 10, 12, 0 and 14 m give 36 / 3 = 12 m.
        /// When no beam qualifies it returns Length.Invalid instead of dividing by zero.
        /// </summary>
        public Length GetAverageRange()
        {
            var ranges = new List<Length>();
            ranges.Add(Beam1Range);
            ranges.Add(Beam2Range);
            ranges.Add(Beam3Range);
            ranges.Add(Beam4Range);

            var count = 0;
            Length range = Length.Empty;


            foreach (var r in ranges)
            {
                if ( r.IsValid &&  r > Length.Empty)
                {
                    range += r;
                    count++;
                }

                
            }

            if (count > 0)
            {
                return range.Divide(count);
            }

            return Length.Invalid;
        }

        /// <summary>
        /// Passes only if each of the three checks finds at least three of the four beams
        /// acceptable, so one bad beam is tolerated but two are not. The checks run independently,
        /// so the passing beams need not be the same in each.
        /// </summary>
        public bool IsValid()
        {
            return IsVelocityValid() && IsCorrelationMagnitudeValid() && IsAmplitudeValid();
        }

        private bool IsVelocityValid()
        {
            var velocities = new List<Speed> { Beam1Velocity, Beam2Velocity, Beam3Velocity, Beam4Velocity };
            // A velocity of 30 m/s or more in magnitude is rejected; the most negative raw value,
            // -32768 mm/s, decodes to -32.768 m/s and so never counts.
            var thresh = Speed.FromMetersPerSecond(30.0);
            var vels = velocities.Where(s => s.IsValid && (s.AbsoluteValue() < thresh)).Count();
            return vels >= 3;
        }

        private bool IsCorrelationMagnitudeValid()
        {
            // The comparison is strict: with a minimum of 64, beam values 70, 80, 64 and 90 give
            // three passes, because 64 itself fails, so the check still succeeds.
            var cors = new byte[] { Beam1CorrelationMagnitude, Beam2CorrelationMagnitude, 
                    Beam3CorrelationMagnitude, Beam4CorrelationMagnitude }.Where(s => s > MinimumCorrelationMagnitude).Count();

            return cors >= 3;
        }

        private bool IsAmplitudeValid()
        {
            // Applies the same strict three-of-four rule, against the minimum amplitude read from
            // byte 7.
            var amps = new byte[] { Beam1EvaluationAmplitude, Beam2EvaluationAmplitude, 
                    Beam3EvaluationAmplitude, Beam4EvaluationAmplitude }.Where(s => s > MinimumEvaluationAmplitude).Count();
            return amps >= 3;
        }

    }
}
