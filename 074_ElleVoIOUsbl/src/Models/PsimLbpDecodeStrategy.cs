/*
 * Decodes PSIMLBP position sentences into geographic and elevation observations for the USBL
 * sensor matching the beacon id. When SNS is enabled, each LBP sentence is paired with a PSIMSNS
 * sentence handed in earlier through AddSns, so AddSns must run before the matching AddLbp. The
 * SNS sentence is held in one field that is swapped atomically and consumed by the next AddLbp.
 * Positions arrive as latitude/longitude, as grid coordinates converted through ProjectedCrs, or
 * as cartesian offsets from ArrayOriginProjected2D rotated by ArrayRotation. The array origin,
 * depth and rotation are saved to and loaded from XML alongside the base settings.
 */
using System;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Coordinates;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Xml.Linq;
namespace ElleVo.IO.Usbl.Models
{
    public class PsimLbpDecodeStrategy : UsblDecodeStrategy, IAsciiSplitDecodeDataSentence
    {
        public PsimLbpDecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "PSIMLBP", typeof(PsimLbpDataSentence), beaconService)
        {
            ArrayOriginProjected2D = new Projected2D();
            ArrayOriginDepth = new Length();
            ArrayRotation = Angle.Empty;
            ProjectedCrs = DefaultProjectedCrs;
            // With hasSns false, latency comes from the message time until SetSNS(true) is called.
            hasSns = false;
            SetMessageTimeDataAvailable(true);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);

            // These element names must match the ones FromXElement reads back.
            element.Add(ArrayOriginProjected2D.ToXElement("ArrayOriginProjected2D"));
            element.Add(ArrayOriginDepth.ToXElement("ArrayOriginDepth"));
            element.Add(ArrayRotation.ToXElement("ArrayRotation"));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            ArrayOriginProjected2D = new Projected2D(xElement.Element("ArrayOriginProjected2D"));
            ArrayOriginDepth = new Length(xElement.Element("ArrayOriginDepth"));
            ArrayRotation = new Angle(xElement.Element("ArrayRotation"));
        }
        private void SetSnsDataSentence(PsimSnsDataSentence item)
        {
            // Replaces any stored SNS sentence that has not been consumed; only the latest one is
            // kept.
            System.Threading.Interlocked.Exchange(ref PsimSnsDataSentence, item);
        }

        private PsimSnsDataSentence GetSnsDataSentence()
        {
            // Takes the pending sentence and clears the field in one atomic step, so each stored
            // SNS sentence is used by at most one LBP sentence.
            return System.Threading.Interlocked.Exchange(ref PsimSnsDataSentence, null);
        }

        private PsimSnsDataSentence PsimSnsDataSentence;

        public Projected2D ArrayOriginProjected2D { get; set; }

        public Length ArrayOriginDepth { get; set; }

        public Angle ArrayRotation { get; set; }

        /// <summary>
        /// The label follows hasSns: system latency when SNS supplies the timing, message time
        /// otherwise.
        /// </summary>
        public override string MessageTimeLatencyString

        {
            get
            {
                if (hasSns)
                {
                    return Strings.UseUsblSystemLatency;
                }

                return Strings.UseMessageTime;
            }
        }
        public void SetSNS(bool value)
        {
            hasSns = value;
        }
        private bool hasSns;
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            if (split[0].EndsWith("LBP"))
            {
                // Decode reports the sentence as handled once the header matches; AddLbp ignores a
                // null result.
                PsimLbpDataSentence lbpSentence = PsimLbpDataSentence.Create(systemTime, split, data, ConfiguredLatency);
                AddLbp(lbpSentence);
                return true;
            }
            return false;
        }

        public void AddLbp(PsimLbpDataSentence psimLbpDataSentence)
        {
            if (psimLbpDataSentence != null)
            {
                // The stored SNS sentence is consumed even when it does not match, so a mismatched
                // one is discarded rather than kept for a later LBP.
                PsimSnsDataSentence sns = GetSnsDataSentence();
                if (sns != null)
                {
                    if (sns.MessageTime != psimLbpDataSentence.MessageTime || sns.Id != psimLbpDataSentence.Id)
                    {
                        sns = null;
                    }
                }

                // There are three cases. With SNS enabled and matched, the latency is the SNS
                // TimeAge. With SNS enabled but unmatched, ConfiguredLatency stays. Without SNS,
                // latency comes from the message time. All of this applies only when
                // UseMessageTimeData is set.
                if (UseMessageTimeData && hasSns && sns != null)
                {
                    psimLbpDataSentence.Latency = sns.TimeAge;
                }
                else if (UseMessageTimeData && !hasSns)
                {
                    psimLbpDataSentence.Latency =
                        NmeaSentence.LatencyFromMessageTime(psimLbpDataSentence.SystemTime, psimLbpDataSentence.MessageTime);
                }

                // Only status 0 yields observations; the sentence itself is still published below
                // whatever its status.
                if (psimLbpDataSentence.LbpStatus == 0)
                {
                    var usblSensor = BeaconService.FindUsblSensor(psimLbpDataSentence.Id);

                    if (usblSensor != null)
                    {

                        Length z = Length.Invalid;
                        Geographic2D geographic2D = null;

                        if (psimLbpDataSentence is PsimLbpDataSentenceRadians)
                        {
                            var psimLbpRad = psimLbpDataSentence as PsimLbpDataSentenceRadians;
                            // Latitude/longitude is converted into the working datum directly.
                            geographic2D = ProjectedCrs.ToWorking(psimLbpRad.UsblData.Geographic2D);

                            z = psimLbpDataSentence.UsblData.Z.Inverse();

                        }
                        else if (psimLbpDataSentence is PsimLbpDataSentenceUtm)
                        {
                            var psimLbpUtm = psimLbpDataSentence as PsimLbpDataSentenceUtm;
                            // Grid coordinates are converted to geographic and then into the
                            // working datum.
                            geographic2D = ProjectedCrs.ToWorking(ProjectedCrs.GridToGeo(psimLbpUtm.UsblData.Projected2D));

                            z = psimLbpDataSentence.UsblData.Z.Inverse();
                        }
                        else
                        {
                            // Any sentence that is neither radians nor UTM is treated as cartesian
                            // offsets from the array origin.
                            var psimLbpCart = psimLbpDataSentence as PsimLbpDataSentenceCartesian;

                            var y = psimLbpCart.UsblData.Y;
                            var x = psimLbpCart.UsblData.X;
                            // Horizontal range from the array origin: for x = 3 m and y = 4 m,
                            // sqrt(16 + 9) gives a distance of 5 m.
                            Length distance = y.Squared().Add(x.Squared()).SquareRoot();
                            // The bearing from the offsets is turned by the configured
                            // ArrayRotation and normalized to a positive angle.
                            Angle bearing = Angle.Bearing(x, y).Add(ArrayRotation).NormalizePositive();

                            // The point is projected from the array origin by that distance and
                            // bearing, then converted into the working datum.
                            geographic2D = ProjectedCrs.Direct(ArrayOriginProjected2D.ToGeographic2D(), distance, bearing);
                            geographic2D = ProjectedCrs.ToWorking(geographic2D);

                            z = psimLbpDataSentence.UsblData.Z.Inverse();
                        }
                        if (geographic2D != null && geographic2D.IsValid)
                        {
                            // The same Rms value is passed for both of the last two arguments.
                            usblSensor.Publish(new Geographic2DObservation(psimLbpDataSentence.ActualSystemTime, geographic2D, psimLbpDataSentence.Rms, psimLbpDataSentence.Rms));
                        }

                        // Every branch assigns z from the sentence, so only the validity of the
                        // sentence's Z decides whether elevation is published.
                        if (z.IsValid)
                        {
                            ElevationObservation elevationObservation = new ElevationObservation(psimLbpDataSentence.ActualSystemTime, z);
                            usblSensor.Publish(elevationObservation);
                        }
                    }
                }

                DataSource.PublishDataSentence(psimLbpDataSentence);
            }
        }

        public void AddSns(PsimSnsDataSentence psimSnsDataSentence)
        {
            // Only SNS sentences flagged as belonging to an LBP are kept for pairing; all others
            // are ignored.
            if (psimSnsDataSentence != null && psimSnsDataSentence.IsAnLbpSns)
            {
                SetSnsDataSentence(psimSnsDataSentence);
            }
        }
    }
}
