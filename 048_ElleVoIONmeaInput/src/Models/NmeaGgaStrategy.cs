/*
 * Decodes GGA position sentences into published observations and gates them with optional quality
 * tests. The constructor registers value and status child sources under the base data source.
 * Decode parses the fields and grades HDOP, satellite count, differential age and fix quality,
 * then publishes a status string for each test on every sentence. Only when the position is valid
 * and no test is Rejected does it publish the position (through the base class) together with
 * elevation, satellites, HDOP, age, fix, reference station and geoid values. The criteria settings
 * are written and read by ToXElement and FromXElement on top of the base class's own fields.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaGgaStrategy : NmeaPositionStrategy
    {
        /// <summary>
        /// Holds the satellite count of the last decoded sentence; Decode sets it for every
        /// sentence, whether or not that sentence is accepted.
        /// </summary>
        private int lastNumSvs;

        /// <summary>
        /// Every Apply flag starts off, so each test yields Disabled and passes until configuration
        /// turns it on. All child sources are added under DataSource, whose Id is the namespace of
        /// their unique names.
        /// </summary>
        public NmeaGgaStrategy(IUniqueName parent) : base(parent, "GGA", typeof(NmeaGga))
        {
            SigmaAltitude = Length.Invalid;
            ApplyHdopCriteria = false;
            HdopCriteria = 7.0;
            ApplyDiffAgeCriteria = false;
            DiffAgeCriteria = new TimeSpan(0, 0, 30);
            ApplyNumSvsCriteria = false;
            NumSvsCriteria = 3;
            ApplySolutionStatusCriteria = false;
            SolutionStatusMinCriteria = FixQuality.SPS;
            SolutionStatusMaxCriteria = FixQuality.FloatRTK;

            StatusDataSource = DataSource.AddChild<StringObservation>("Status");

            // The Elevation source's name comes from a delegate that reads Geodesy's current
            // vertical CRS, giving its name and code when one is set and null when none is.
            ElevationSource = new DataSource<ElevationObservation>(DynamicUniqueName.CreateForNamespace(DataSource.Id, "Elevation", () => Geodesy.Instance.VerticalCrs != null ? $"Elevation Working ({Geodesy.Instance.VerticalCrs.CrsName}-{Geodesy.Instance.VerticalCrs.CrsCode})" : null));
            DataSource.AddChild(ElevationSource);
            NumberOfSatellitesSource = new DataSource<IntegerObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Number of Satellites"));
            DataSource.AddChild(NumberOfSatellitesSource);
            NumSatsStatusDataSource = DataSource.AddChild<StringObservation>("Num SV Status");
            HdopSource = new DataSource<DoubleObservation>(UniqueName.CreateForNamespace(DataSource.Id, "HDOP"));
            DataSource.AddChild(HdopSource);
            HdopStatusDataSource = DataSource.AddChild<StringObservation>("HDOP Status");
            DiffAgeSource = new DataSource<TimeSpanObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Diff Age"));
            DataSource.AddChild(DiffAgeSource);
            DgpsAgeStatusDataSource = DataSource.AddChild<StringObservation>("DGPS Age Status");
            DgpsRefStationSource = new DataSource<IntegerObservation>(UniqueName.CreateForNamespace(DataSource.Id, "DGPS Ref Station"));
            DataSource.AddChild(DgpsRefStationSource);
            FixQualitySource = new DataSource<IntegerObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Fix Quality"));
            DataSource.AddChild(FixQualitySource);
            FixQualityStatusDataSource = DataSource.AddChild<StringObservation>("Fix Quality Status");
            GeoidSeparationDataSource = new DataSource<DistanceObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Geoid Separation"));
            DataSource.AddChild(GeoidSeparationDataSource);
            ElevationPlusGeoidDataSource = DataSource.AddChild<ElevationObservation>("Ellipsoidal Height");
        }

        public bool ApplyHdopCriteria { get; set; }
        public double HdopCriteria { get; set; }
        public bool ApplyDiffAgeCriteria { get; set; }
        public TimeSpan DiffAgeCriteria { get; set; }
        public bool ApplyNumSvsCriteria { get; set; }
        public int NumSvsCriteria { get; set; }
        public bool ApplySolutionStatusCriteria { get; set; }
        public FixQuality SolutionStatusMinCriteria { get; set; }
        public FixQuality SolutionStatusMaxCriteria { get; set; }
        public Length SigmaAltitude { get; set; }

        public DataSource<ElevationObservation> ElevationSource { get; private set; }

        public DataSource<IntegerObservation> NumberOfSatellitesSource { get; }

        public DataSource<DoubleObservation> HdopSource { get; }

        public DataSource<TimeSpanObservation> DiffAgeSource { get; }

        public DataSource<IntegerObservation> DgpsRefStationSource { get; set; }

        public DataSource<IntegerObservation> FixQualitySource { get; set; }

        public DataSource<DistanceObservation> GeoidSeparationDataSource { get; }

        public DataSource<ElevationObservation> ElevationPlusGeoidDataSource { get; }

        public DataSource<StringObservation> StatusDataSource { get; }

        public DataSource<StringObservation> HdopStatusDataSource { get; }

        public DataSource<StringObservation> NumSatsStatusDataSource { get; }

        public DataSource<StringObservation> DgpsAgeStatusDataSource { get; }

        public DataSource<StringObservation> FixQualityStatusDataSource { get; }


        /// <summary>
        /// Appends the criteria to the base element. The fix quality bounds are written as their
        /// integer enum values so that FromXElement can cast them back.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("ApplyHdopCriteria", ApplyHdopCriteria));
            element.Add(new XElement("HdopCriteria", HdopCriteria));
            element.Add(new XElement("ApplyDiffAgeCriteria", ApplyDiffAgeCriteria));
            element.Add(new XElement("DiffAgeCriteria", DiffAgeCriteria));
            element.Add(new XElement("ApplyNumSvsCriteria", ApplyNumSvsCriteria));
            element.Add(new XElement("NumSvsCriteria", NumSvsCriteria));
            element.Add(new XElement("ApplySolutionStatusCriteria", ApplySolutionStatusCriteria));
            element.Add(new XElement("SolutionStatusMinCriteria", (int)SolutionStatusMinCriteria));
            element.Add(new XElement("SolutionStatusMaxCriteria", (int)SolutionStatusMaxCriteria));
            element.Add(SigmaAltitude.ToXElement("SigmaAltitude"));

            return element;
        }

        /// <summary>
        /// Base fields load first. Each missing criteria element falls back to the constructor's
        /// default (HDOP 7.0, 30 s age, 3 satellites), and missing fix quality bounds become the
        /// integers 1 and 5 cast to FixQuality. A missing SigmaAltitude becomes a zero length.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

            ApplyHdopCriteria = (bool?)xElement.Element("ApplyHdopCriteria") ?? false;
            HdopCriteria = (double?)xElement.Element("HdopCriteria") ?? 7.0;
            ApplyDiffAgeCriteria = (bool?)xElement.Element("ApplyDiffAgeCriteria") ?? false;
            DiffAgeCriteria = (TimeSpan?)xElement.Element("DiffAgeCriteria") ?? new TimeSpan(0, 0, 30);
            ApplyNumSvsCriteria = (bool?)xElement.Element("ApplyNumSvsCriteria") ?? false;
            NumSvsCriteria = (int?)xElement.Element("NumSvsCriteria") ?? 3;
            ApplySolutionStatusCriteria = (bool?)xElement.Element("ApplySolutionStatusCriteria") ?? false;

            var fixQuality = (int?)xElement.Element("SolutionStatusMinCriteria") ?? 1;
            SolutionStatusMinCriteria = (FixQuality)fixQuality;
            fixQuality = (int?)xElement.Element("SolutionStatusMaxCriteria") ?? 5;
            SolutionStatusMaxCriteria = (FixQuality)fixQuality;
            SigmaAltitude = xElement.Element("SigmaAltitude") != null ? new Length(xElement.Element("SigmaAltitude")) : Length.FromDistance(0.0);
        }

        /// <summary>
        /// Wraps an elevation in an observation stamped with the system time; Decode calls it only
        /// when the altitude is valid.
        /// </summary>
        protected void PublishElevation(TimeSpan systemTime, Length elevation)
        {
            var elevationObservation = new ElevationObservation(systemTime, elevation);
            ElevationSource.Publish(elevationObservation);
        }

        /// <summary>
        /// Matches on the sentence-type suffix only, so a GGA sentence from any talker prefix, such
        /// as GPGGA or GNGGA, is handled by this strategy.
        /// </summary>
        public override bool IsMatch(string[] fields)
        {
            var retVal = fields[0].EndsWith("GGA");
            return retVal;
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Copies the current latency and sigma settings into the parsed sentence, so the
            // object later passed to NotifyNewDataSentence carries them.
            var sentence = new NmeaGga(systemTime, split, InputGeographic2DCrs) { Latency = Latency, Data = data, UseCustomErrors = UseCustomErrors, SigmaLatitude = SigmaLatitude, SigmaLongitude = SigmaLongitude, SigmaAltitude = SigmaAltitude };

            // With sentence time on, latency is worked out from the message's UTC time of day. It
            // applies to this sentence only, so the configured latency setting is kept.
            if (UseSentenceTime)
            {
                var messageLatency = NmeaSentence.LatencyFromMessageTime(systemTime, sentence.UtcTimeOfDay);
                sentence.Latency = messageLatency;
            }

            // The stale-data watchdog is reset for every GGA sentence decoded, including sentences
            // that are later rejected, so it tracks arrival rather than quality.
            StaleDataMonitor.PetTheDog();

            // Each test has three outcomes: Disabled when its flag is off, otherwise Accepted or
            // Rejected. HDOP and age pass at or below their limit, satellites at or above theirs,
            // and fix quality inside the inclusive min-to-max range. For example, with
            // HdopCriteria 7.0, an HDOP of 7.0 is Accepted and 7.1 is Rejected.
            sentence.HdopAccepted = !ApplyHdopCriteria ? DataAcceptanceStatus.Disabled : sentence.Hdop <= HdopCriteria ? DataAcceptanceStatus.Accepted : DataAcceptanceStatus.Rejected;
            sentence.NumSatsAccepted = !ApplyNumSvsCriteria ? DataAcceptanceStatus.Disabled : sentence.NumSats >= NumSvsCriteria ? DataAcceptanceStatus.Accepted : DataAcceptanceStatus.Rejected;
            sentence.DgpsAgeAccepted = !ApplyDiffAgeCriteria ? DataAcceptanceStatus.Disabled : sentence.DgpsAge <= DiffAgeCriteria ? DataAcceptanceStatus.Accepted : DataAcceptanceStatus.Rejected;
            sentence.FixQualityAccepted = !ApplySolutionStatusCriteria ? DataAcceptanceStatus.Disabled : sentence.FixQuality >= SolutionStatusMinCriteria && sentence.FixQuality <= SolutionStatusMaxCriteria ? DataAcceptanceStatus.Accepted : DataAcceptanceStatus.Rejected;

            lastNumSvs = sentence.NumSats;

            // Disabled tests count as passes, so only an invalid position or an explicit Rejected
            // blocks publication.
            var accepted = sentence.Geographic2D.IsValid && sentence.HdopAccepted != DataAcceptanceStatus.Rejected
                       && sentence.NumSatsAccepted != DataAcceptanceStatus.Rejected && sentence.DgpsAgeAccepted != DataAcceptanceStatus.Rejected
                       && sentence.FixQualityAccepted != DataAcceptanceStatus.Rejected;

            // These status strings go out for every sentence, so monitors see rejections even
            // though no values follow them.
            StatusDataSource.Publish(new StringObservation(systemTime, accepted ? "OK" : "Rejected"));
            NumSatsStatusDataSource.Publish(new StringObservation(systemTime, sentence.NumSatsAccepted.ToString()));
            DgpsAgeStatusDataSource.Publish(new StringObservation(systemTime, sentence.DgpsAgeAccepted.ToString()));
            FixQualityStatusDataSource.Publish(new StringObservation(systemTime, sentence.FixQualityAccepted.ToString()));
            HdopStatusDataSource.Publish(new StringObservation(systemTime, sentence.HdopAccepted.ToString()));

            if (accepted)
            {
                Length sigmaLatitude;
                Length sigmaLongitude;

                // Without custom errors, both sigmas come from the fix quality; for example, an
                // RTK fix gives 0.2 m on both latitude and longitude.
                if (!UseCustomErrors)
                {
                    var errorFromQuality = ErrorFromFixFixQuality(sentence.FixQuality);
                    sigmaLatitude = new Length(errorFromQuality);
                    sigmaLongitude = new Length(errorFromQuality);
                }
                else
                {
                    sigmaLatitude = new Length(SigmaLatitude);
                    sigmaLongitude = new Length(SigmaLongitude);
                }

                // PublishPosition skips the working-CRS observation if the conversion gives an
                // invalid result, yet this method still returns true for the sentence.
                PublishPosition(systemTime, sentence.Geographic2D, sigmaLatitude, sigmaLongitude);

                if (sentence.Altitude.IsValid)
                    PublishElevation(systemTime, sentence.Altitude);

                NumberOfSatellitesSource.Publish(new IntegerObservation(systemTime, sentence.NumSats));
                HdopSource.Publish(new DoubleObservation(systemTime, sentence.Hdop));
                DiffAgeSource.Publish(new TimeSpanObservation(systemTime, sentence.DgpsAge));
                FixQualitySource.Publish(new IntegerObservation(systemTime, (int)sentence.FixQuality));

                // The reference station field is text, so an empty or non-numeric id publishes
                // nothing.
                if (int.TryParse(sentence.DgpsRefStationId, out var id))
                    DgpsRefStationSource.Publish(new IntegerObservation(systemTime, id));

                GeoidSeparationDataSource.Publish(new DistanceObservation(systemTime, sentence.HeightOfGeoid));
                // Ellipsoidal height is the GGA altitude plus the geoid separation; for example,
                // 45.0 m + 30.5 m = 75.5 m.
                ElevationPlusGeoidDataSource.Publish(new ElevationObservation(systemTime, sentence.Altitude + sentence.HeightOfGeoid));
            }

            // Listeners are notified of every decoded sentence, accepted or not, with its
            // acceptance statuses already set.
            NotifyNewDataSentence(sentence);

            // Callers receive the same flag that chose between the OK and Rejected status strings.
            return accepted;
        }
    }
}
