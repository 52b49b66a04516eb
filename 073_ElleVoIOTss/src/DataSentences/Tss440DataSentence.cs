/*
 * Reads one fixed-column message into a quality flag, four distances, three signal strengths and a
 * quality code, and exposes each one as an observation through its own Get method. Numeric fields
 * are parsed with TryParse. A field that does not parse, such as one filled with '?', leaves its
 * nullable property null, and the matching Get method then returns null. The combined results, two
 * lever arms and a three-coil scan line, need every input they use.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations.ViewModels;
namespace ElleVo.IO.Tss.DataSentences
{
    /////12/08/14  03:44:41.05 TSS  HY,070.19,+094.6
    /////12/08/14  03:44:42.82 TSS  PR,?.??,-2.52
    /////12/08/14  03:44:35.35 TSS  TARGET,V000000000000000000000
    /////12/08/14  03:44:52.59 TSS  AR POSN,?.?,-???.?,???.?,????.?,??.?,?,??,??,??,??

    public class Tss440DataSentence: TssDataSentence
    {
        /// <param name="systemTime">Time of recording the serial port message.</param>
        /// <param name="message">$POS030, as per message format (47,49,51)</param>
        public Tss440DataSentence(TimeSpan systemTime, string message)
            : base(systemTime)
        {
            // Index 2 holds the quality marker: '?' means not OK and any other character means OK.
            // Every Substring here assumes a message at least 46 characters long, and a shorter
            // one throws ArgumentOutOfRangeException.
            string qualityOkString = message.Substring(2, 1);
            QualityOk = qualityOkString != "?";


            double lateralOffsetMetres;
            // Distances are read with the invariant culture, so '.' is the decimal separator and
            // "12.5" gives 12.5 m. The characters at indices 7 and 11 are not read.
            if (double.TryParse(message.Substring(3, 4), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lateralOffsetMetres))
            {
                LateralOffset = Length.FromMetres(lateralOffsetMetres);
            }

            double verticalRangeToTargetMetres;
            if (double.TryParse(message.Substring(8, 3), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out verticalRangeToTargetMetres))
            {
                VerticalRangeToTarget = Length.FromMetres(verticalRangeToTargetMetres);
            }

            double coilAltitudeMetres;
            if (double.TryParse(message.Substring(12, 3), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out coilAltitudeMetres))
            {
                CoilAltitude = Length.FromMetres(coilAltitudeMetres);
            }

            double coveredMetres;
            if (double.TryParse(message.Substring(15, 4), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out coveredMetres))
            {
                Covered = Length.FromMetres(coveredMetres);
            }

            int signalStrengthStbd;
            // Signal strengths are whole numbers in six-character fields; int.TryParse with
            // default styles accepts surrounding spaces and a leading sign.
            if (int.TryParse(message.Substring(19, 6), out signalStrengthStbd))
            {
                SignalStrengthMuVStbd = signalStrengthStbd;
            }

            int signalStrengthCentre;
            if (int.TryParse(message.Substring(25, 6), out signalStrengthCentre))
            {
                SignalStrengthMuVCentre = signalStrengthCentre;
            }

            int signalStrengthPort;
            if (int.TryParse(message.Substring(31, 6), out signalStrengthPort))
            {
                SignalStrengthMuVPort = signalStrengthPort;
            }

            int qualityCodeParse;
            // Characters 37 to 43 are skipped, and the two-character quality code follows them.
            if (int.TryParse(message.Substring(44, 2), out qualityCodeParse))
            {
                QualityCode = qualityCodeParse;
            }
        }

        /// <summary>
        /// A null in any of these means the field did not parse.
        /// </summary>
        public bool QualityOk { get; }
        public int? QualityCode { get; }
        public Length? LateralOffset { get; }
        public Length? VerticalRangeToTarget { get; }
        public Length? CoilAltitude { get; }
        public Length? Covered { get; }
        public int? SignalStrengthMuVStbd { get; }
        public int? SignalStrengthMuVCentre { get; }
        public int? SignalStrengthMuVPort { get; }

        public override DataSentenceViewModel ViewModel => new ViewModels.Tss440DataSentenceViewModel(this);

        /// <summary>
        /// QualityOk is always set by the constructor, so this never returns null.
        /// </summary>
        public BooleanObservation GetQualityOkObservation()
        {
            return new BooleanObservation(ActualSystemTime, QualityOk);
        }

        /// <summary>
        /// Each single-value Get method returns null when its property is null, so callers must
        /// check the result.
        /// </summary>
        public IntegerObservation GetQualityCodeObservation()
        {
            if (QualityCode.HasValue)
            {
                return new IntegerObservation(ActualSystemTime, QualityCode.Value);
            }

            return null;
        }

        public DistanceObservation GetLateralOffsetObservation()
        {
            if (LateralOffset.HasValue)
            {
                return new DistanceObservation(ActualSystemTime, LateralOffset.Value);
            }

            return null;
        }

        public DistanceObservation GetVerticalRangeToTargetObservation()
        {
            if (VerticalRangeToTarget.HasValue)
            {
                return new DistanceObservation(ActualSystemTime, VerticalRangeToTarget.Value);
            }

            return null;
        }

        public DistanceObservation GetCoilAltitudeObservation()
        {
            if (CoilAltitude.HasValue)
            {
                return new DistanceObservation(ActualSystemTime, CoilAltitude.Value);
            }

            return null;
        }

        public DistanceObservation GetCoveredObservation()
        {
            if (Covered.HasValue)
            {
                return new DistanceObservation(ActualSystemTime, Covered.Value);
            }

            return null;
        }

        /// <summary>
        /// Builds a lever arm with LateralOffset as the first component, zero as the second and the
        /// Inverse of VerticalRangeToTarget as the third. It is null unless both values parsed.
        /// </summary>
        public LeverArmObservation GetTopOfTargetLeverArmObservation()
        {
            if (VerticalRangeToTarget.HasValue && LateralOffset.HasValue)
            {
                return new LeverArmObservation(ActualSystemTime, LateralOffset.Value, Length.Empty, VerticalRangeToTarget.Value.Inverse());
            }

            return null;
        }

        /// <summary>
        /// Uses the same layout as the target lever arm, with CoilAltitude as the vertical term.
        /// </summary>
        public LeverArmObservation GetTopOfCoverLeverArmObservation()
        {
            if (CoilAltitude.HasValue && LateralOffset.HasValue)
            {
                return new LeverArmObservation(ActualSystemTime, LateralOffset.Value, Length.Empty, CoilAltitude.Value.Inverse());
            }

            return null;
        }
        public IntegerObservation GetSignalStrengthMuVStbdObservation()
        {
            if (SignalStrengthMuVStbd.HasValue)
            {
                return new IntegerObservation(ActualSystemTime, SignalStrengthMuVStbd.Value);
            }

            return null;
        }
        public IntegerObservation GetSignalStrengthMuVCentreObservation()
        {
            if (SignalStrengthMuVCentre.HasValue)
            {
                return new IntegerObservation(ActualSystemTime, SignalStrengthMuVCentre.Value);
            }

            return null;
        }

        public IntegerObservation GetSignalStrengthMuVPortObservation()
        {
            if (SignalStrengthMuVPort.HasValue)
            {
                return new IntegerObservation(ActualSystemTime, SignalStrengthMuVPort.Value);
            }

            return null;
        }

        /// <summary>
        /// Places the three coils on one line at Inverse(coilSpacing), zero and coilSpacing, with
        /// zero second offsets, and pairs them in order with the starboard, centre and port
        /// strengths. With coilSpacing 0.5 m, starboard sits at Inverse(0.5 m) and port at 0.5 m.
        /// Returns null unless all three strengths parsed.
        /// </summary>
        public LinearScanDataObservation GetScanDataObservation(Length coilSpacing)
        {
            if (SignalStrengthMuVCentre.HasValue && SignalStrengthMuVPort.HasValue && SignalStrengthMuVStbd.HasValue)
            {
                return new LinearScanDataObservation(
                    ActualSystemTime,
                    Scale.One,
                    new List<Length> { coilSpacing.Inverse(), Length.Empty , coilSpacing },
                    new List<Length> { Length.Empty, Length.Empty, Length.Empty },
                    new List<int> { SignalStrengthMuVStbd.Value, SignalStrengthMuVCentre.Value, SignalStrengthMuVPort.Value });
            }

            return null;
        }

        public override List<Observation> ToObservations()
        {
            List<Observation> observations = new List<Observation>();
            if (observations.Count > 0)
            {
                return observations;
            }

            return null;
        }

        public override string CodeSentence()
        {
            return string.Empty;
        }
    }
}
