/*
 * Decodes ASCII TSS 440 sentences that start with a colon and fans their contents out to a set of
 * named child data sources. The constructor creates one child per quantity and keeps a reference
 * to each: quality status, QC code, offsets and ranges, three signal strengths, scan data and two
 * lever-arm points. Decode builds a Tss440DataSentence, asks it for each observation in turn and
 * publishes only the non-null ones, so a sentence lacking a field leaves that child silent. The
 * full sentence is notified last.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.ComponentModel.Composition;
using System.Text;

namespace ElleVo.IO.Tss.Models
{
    public class Tss440Strategy : TssStrategy
    {
        /// <summary>
        /// Each child source receives only the observation kind produced by its matching getter on
        /// Tss440DataSentence. All of them are created in the constructor and are never replaced.
        /// </summary>
        private DataSource<BooleanObservation> qualityStatusDataSource;
        private DataSource<IntegerObservation> qcCheckDataSource;
        private DataSource<DistanceObservation> lateralOffsetDataSource;
        private DataSource<DistanceObservation> verticalRangetoTargetDataSource;
        private DataSource<DistanceObservation> coilAltitudeDataSource;
        private DataSource<DistanceObservation> targetDepthOfCoverDataSource;
        private DataSource<IntegerObservation> starboardSignalStrengthDataSource;
        private DataSource<IntegerObservation> centralSignalStrengthDataSource;
        private DataSource<IntegerObservation> portSignalStrengthDataSource;
        private DataSource<LinearScanDataObservation> linearScanDataSource;
        private DataSource<LeverArmObservation> topOfTargetDataSource;
        private DataSource<LeverArmObservation> topOfCoverDataSource;

        public Tss440Strategy(IUniqueName parent)
               : base(parent, "Tss440", typeof(Tss440DataSentence))
        {
            qualityStatusDataSource = DataSource.AddChild<BooleanObservation>("Quality Status");
            lateralOffsetDataSource = DataSource.AddChild<DistanceObservation>("Lateral Offset");
            verticalRangetoTargetDataSource = DataSource.AddChild<DistanceObservation>("Range to Target");
            coilAltitudeDataSource = DataSource.AddChild<DistanceObservation>("Coil Altitude");
            targetDepthOfCoverDataSource = DataSource.AddChild<DistanceObservation>("Depth of Cover");
            starboardSignalStrengthDataSource = DataSource.AddChild<IntegerObservation>("Signal Strength (stbd)");
            centralSignalStrengthDataSource = DataSource.AddChild<IntegerObservation>("Signal Strength (ctr)");
            portSignalStrengthDataSource = DataSource.AddChild<IntegerObservation>("Signal Strength (port)");
            qcCheckDataSource = DataSource.AddChild<IntegerObservation>("QC Check");
            linearScanDataSource = DataSource.AddChild<LinearScanDataObservation>("Scan Data");
            // The two lever-arm children pass a second string to AddChild, such as "TopOfTarget"
            // with "Top of Target", where the other children pass a single string.
            topOfTargetDataSource = DataSource.AddChild<LeverArmObservation>("TopOfTarget", "Top of Target");
            topOfCoverDataSource = DataSource.AddChild<LeverArmObservation>("TopOfCover", "Top of Cover");

            // Coil spacing defaults to one metre until it is set. Decode reads the current value
            // each time and passes it to the scan data observation, so a change takes effect from
            // the next sentence.
            CoilSpacing = Length.FromMetres(1);
        }

        public Length CoilSpacing { get; set; }

        public override TssMessageType MessageType => TssMessageType.TSS440;

        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            // The decoded string is handed straight to the sentence, so the buffer is converted to
            // text only once. Input that does not start with a colon returns false and publishes
            // nothing.
            var st = Encoding.ASCII.GetString(data, 0, data.Length);
            if (st.StartsWith(":"))
            {
                var dataSentence = new Tss440DataSentence(systemTime, st)
                {
                    Latency = this.Latency,
                    Data = data,
                };

                // Each getter may return null when the sentence lacks that field. A null result
                // skips publishing for that child only, and the remaining children are still
                // processed.
                var qualityOkObservation = dataSentence.GetQualityOkObservation();
                if (qualityOkObservation != null)
                {
                    qualityStatusDataSource.Publish(qualityOkObservation);
                }

                var qualityCodeObservation = dataSentence.GetQualityCodeObservation();
                if (qualityCodeObservation != null)
                {
                    qcCheckDataSource.Publish(qualityCodeObservation);
                }

                var lateralOffsetObservation = dataSentence.GetLateralOffsetObservation();
                if (lateralOffsetObservation != null)
                {
                    lateralOffsetDataSource.Publish(lateralOffsetObservation);
                }
                
                var verticalRangeToTargetObservation = dataSentence.GetVerticalRangeToTargetObservation();
                if (verticalRangeToTargetObservation != null)
                {
                    verticalRangetoTargetDataSource.Publish(verticalRangeToTargetObservation);
                }
                
                var coilAltitudeObservation = dataSentence.GetCoilAltitudeObservation();
                if (coilAltitudeObservation != null)
                {
                    coilAltitudeDataSource.Publish(coilAltitudeObservation);
                }

                var coveredObservation = dataSentence.GetCoveredObservation();
                if (coveredObservation != null)
                {
                    targetDepthOfCoverDataSource.Publish(coveredObservation);
                }

                var signalStrengthMuVStbd = dataSentence.GetSignalStrengthMuVStbdObservation();
                if (signalStrengthMuVStbd != null)
                {
                    starboardSignalStrengthDataSource.Publish(signalStrengthMuVStbd);
                }

                var signalStrengthMuVCentre = dataSentence.GetSignalStrengthMuVCentreObservation();
                if (signalStrengthMuVCentre != null)
                {
                    centralSignalStrengthDataSource.Publish(signalStrengthMuVCentre);
                }

                var signalStrengthMuVPort = dataSentence.GetSignalStrengthMuVPortObservation();
                if (signalStrengthMuVPort != null)
                {
                    portSignalStrengthDataSource.Publish(signalStrengthMuVPort);
                }

                // Scan data is the only observation built with a strategy setting: the coil
                // spacing, which is 1 m by default.
                var scanDataObservation = dataSentence.GetScanDataObservation(CoilSpacing);
                if (scanDataObservation != null)
                {
                    linearScanDataSource.Publish(scanDataObservation);
                }

                var topOfTargetObservation = dataSentence.GetTopOfTargetLeverArmObservation();
                if (topOfTargetObservation != null)
                {
                    topOfTargetDataSource.Publish(topOfTargetObservation);
                }

                var topOfCoverObservation = dataSentence.GetTopOfCoverLeverArmObservation();
                if (topOfCoverObservation != null)
                {
                    topOfCoverDataSource.Publish(topOfCoverObservation);
                }
                
                // Notification happens only after every child publish call for this sentence has
                // returned.
                NotifyNewDataSentence(dataSentence);
                return true;
            }

            return false;
        }
    }
}
