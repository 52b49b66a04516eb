/*
 * Turns PSONNAV sentences into typed observations. The constructor creates one child data source
 * per observation kind under the strategy's DataSource, plus a Geographic2DPublisher for position.
 * Decode builds a PsonNav, can derive latency from the sentence's own UTC time, publishes each
 * observation whose fields are valid, raises the new-sentence notification and calls
 * StaleDataMonitor.PetTheDog. UseSentenceTime is written to and read back from the strategy's XML
 * configuration alongside the base settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.Telegrams
{
    class PsonNavStrategy : NmeaStrategy
    {
        /// <summary>
        /// Names of the child data sources; the linear velocity source below gets its name inline
        /// together with a second label.
        /// </summary>
        private const string ElevationDataSourceName = "ElevationObservation";
        private const string HeadingDataSourceName = "HeadingObservation";
        private const string PitchRollDataSourceName = "PitchRollObservation";
        private const string VelocityHorizontalDataSourceName = "VelocityHorizontalObservation";
        private const string VelocityVerticalDataSourceName = "VelocityVerticalObservation";

        private readonly Geographic2DPublisher geographic2DPublisher;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;
        private readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;

        public PsonNavStrategy(IUniqueName parent) :
            base(parent, "PSONNAV", typeof(PsonNav))
        {
            // SENTENCE IS FROM THE BOAT THERFORE LATENCY NEEDS TO BE CALCUALTED
            UseSentenceTime = true;

            // The position publisher is built on the strategy's own DataSource, not on one of the
            // child sources created next.
            geographic2DPublisher = new Geographic2DPublisher(DataSource);

            elevationDataSource = DataSource.AddChild<ElevationObservation>(ElevationDataSourceName);
            headingDataSource = DataSource.AddChild<HeadingObservation>(HeadingDataSourceName);
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>(PitchRollDataSourceName);
            velocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>(VelocityHorizontalDataSourceName);
            velocityVerticalDataSource = DataSource.AddChild<VelocityVerticalObservation>(VelocityVerticalDataSourceName);
            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity",
                "Linear Velocity");
        }

        public override XElement ToXElement(XName name)
        {
            // The base element carries the common strategy settings; only UseSentenceTime is added
            // here.
            var element = base.ToXElement(name);
           
            element.Add(new XElement("UseSentenceTime", UseSentenceTime));
           
            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
          
            // A missing UseSentenceTime element reads as null and becomes false, overriding the
            // true set in the constructor.
            UseSentenceTime = ((bool?)element.Element("UseSentenceTime")).GetValueOrDefault();
        }

        public bool UseSentenceTime
        {
            get;
            set;
        }

        public override bool IsMatch(string[] fields)
        {
            // Suffix match, so a prefixed first field such as "$PSONNAV" matches; at least one
            // field is expected.
            return (fields[0].EndsWith("PSONNAV"));
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Data keeps the raw bytes of the sentence on the decoded object.
            var pson = new PsonNav(systemTime, split) { Data = data };

            // When using the sentence time, latency is calculated from the message time
            if (UseSentenceTime)
            {
                // Stored on both the strategy and the sentence before publishing and notifying, so
                // listeners receive the sentence with this latency; with UseSentenceTime off,
                // Latency is not touched here.
                Latency = NmeaSentence.LatencyFromMessageTime(pson.SystemTime, pson.UtcTimeOfDay);
                pson.Latency = Latency;
            }

            PublishObservations(pson);                                      // Publish the observations:
            NotifyNewDataSentence(pson);

            // Called for every sentence that gets this far, whether or not any field was valid, so
            // the stale-data monitor follows sentence arrival rather than valid data.
            StaleDataMonitor.PetTheDog();

            return true;
        }

        /// <summary>
        /// Each observation needs its group flag and every field it uses to be valid; depth is
        /// checked on its own without a group flag.
        /// </summary>
        private void PublishObservations(PsonNav pson)
        {
            // Position
            if (pson.IsPositionValid)
            {
                geographic2DPublisher.Publish(pson.ToGeographic2DObservation(geographic2DPublisher.Geographic2DCrs));
            }

            // Elevation relative to MSL (sea level)
            if (pson.Depth.IsValid)
            {
                elevationDataSource.Publish(pson.ToElevationObservation());
            }

            // Orientation
            if (pson.IsOrientationValid)
            {
                // Heading and pitch/roll are published independently; pitch/roll needs both angles
                // valid.
                if (pson.Heading.IsValid)
                    headingDataSource.Publish(pson.ToHeadingObservation());

                if (pson.Pitch.IsValid)
                    if (pson.Roll.IsValid)
                        pitchRollDataSource.Publish(pson.ToPitchRollObservation());
            }

            // Velocities
            if (pson.IsVelocityValid)
            {
                // Example: east and north valid but down invalid publishes only the horizontal
                // velocity; all three valid publishes horizontal, vertical and the combined linear
                // velocity.
                if (pson.EastVelocity.IsValid && pson.NorthVelocity.IsValid)
                    velocityHorizontalDataSource.Publish(pson.ToVelocityHorizontalObservation());

                if (pson.DownVelocity.IsValid)
                    velocityVerticalDataSource.Publish(pson.ToVelocityVerticalObservation());

                if (pson.EastVelocity.IsValid && pson.NorthVelocity.IsValid && pson.DownVelocity.IsValid)
                    linearVelocityDataSource.Publish(pson.ToLinearVelocityObservation());
            }
        }
    }
}
