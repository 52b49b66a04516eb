/*
 * Adapts an HprBeacon to the USBL sensor interfaces. Identity, name, description and channel are
 * read live from the beacon on each access. The constructor hangs a tree of data sources under the
 * beacon's own data source, so observations published here appear beneath it. Position and
 * elevation have their own children, and nine further typed children sit under one "Additional
 * Info" node, each fed by its own Publish method. Changing the beacon's Channel therefore changes
 * Code, both channel strings and TurnAroundTime at once.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using ElleVo.Acoustics.Interfaces;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations;

    internal class HprUsblSensor : IUsblSensor, IUniqueName, ISsbAdditionInfo
    {
        /// <summary>
        /// The beacon is never replaced after construction, so every delegating property follows
        /// its current values.
        /// </summary>
        private readonly HprBeacon hprBeacon;
        /// <summary>
        /// Compass and heading share HeadingObservation, and pitch-roll and inclination share
        /// PitchRollObservation, so only the child node name set in the constructor keeps each pair
        /// apart.
        /// </summary>
        private readonly DataSource<HeadingObservation> additionalCompassDataSource;
        private readonly DataSource<HeadingObservation> additionalHeadingDataSource;
        private readonly DataSource<PitchRollObservation> additionalPitchRollDataSource;
        private readonly DataSource<PitchRollObservation> additionalInclinationDataSource;
        private readonly DataSource<ElevationObservation> additionalElevationDataSource;
        private readonly DataSource<TemperatureObservation> additionalTemperatureDataSource;
        private readonly DataSource<PressureObservation> additionalPressureDataSource;
        private readonly DataSource<TimeSpanObservation> additionalTimeDataSource;
        private readonly DataSource<VelocityHorizontalObservation> additionalVelocityDataSource;

        internal HprUsblSensor(HprBeacon hprBeacon)
        {
            this.hprBeacon = hprBeacon;
            // The position source is created against the beacon data source's Id and then attached
            // with AddChild. The geodesy argument is a lambda, so Geodesy.Instance.Working is read
            // each time it is invoked rather than once here.
            this.Geographic2DDataSource = Geographic2DDataSource.Create(hprBeacon.DataSource.Id, typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working);
            hprBeacon.DataSource.AddChild(this.Geographic2DDataSource);
            this.ElevationDataSource = hprBeacon.DataSource.AddChild<ElevationObservation>(typeof(ElevationObservation).Name);

            // This is one grouping node: every additional-data source below is its child, not a
            // direct child of the beacon.
            var additionalInfoDataSource = hprBeacon.DataSource.AddChild("Additional Info");
            this.additionalCompassDataSource = additionalInfoDataSource.AddChild<HeadingObservation>("Compass");
            this.additionalHeadingDataSource = additionalInfoDataSource.AddChild<HeadingObservation>("Heading");
            this.additionalPitchRollDataSource = additionalInfoDataSource.AddChild<PitchRollObservation>("Pitch-Roll");
            this.additionalInclinationDataSource = additionalInfoDataSource.AddChild<PitchRollObservation>("Inclination");
            this.additionalElevationDataSource = additionalInfoDataSource.AddChild<ElevationObservation>("Elevation");
            this.additionalTemperatureDataSource = additionalInfoDataSource.AddChild<TemperatureObservation>("Temperature");
            this.additionalPressureDataSource = additionalInfoDataSource.AddChild<PressureObservation>("Pressure");
            this.additionalTimeDataSource = additionalInfoDataSource.AddChild<TimeSpanObservation>("Time");
            this.additionalVelocityDataSource = additionalInfoDataSource.AddChild<VelocityHorizontalObservation>("Velocity");
        }

        public Guid Id => this.hprBeacon.Id;

        public string Name => this.hprBeacon.Name;

        public string Description => this.hprBeacon.Description;

        public RangerTransponderType RangerTransponderType => RangerTransponderType.WSM;

        public string Code => this.hprBeacon.Channel;

        /// <summary>
        /// Alias is held by this object alone and is neither passed to nor read from the beacon.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Interrogate and reply use the same string; for example, channel "B31" gives "HPRB31".
        /// </summary>
        public string InterrogateChannel => "HPR" + this.hprBeacon.Channel;

        public string ReplyChannel => "HPR" + this.hprBeacon.Channel;

        /// <summary>
        /// The first character is dropped and the rest parsed as a number before the lookup: "B31"
        /// gives 31 and 60 ms, "B11" gives 11 and 30 ms, and "M05" gives 5 and 30 ms. A channel
        /// whose tail is not numeric makes int.Parse throw when this is read.
        /// </summary>
        public TimeSpan TurnAroundTime => HprBeacon.GetTurnAroundTime(int.Parse(this.hprBeacon.Channel.Substring(1)));

        public Geographic2DDataSource Geographic2DDataSource { get; private set; }

        public DataSource<ElevationObservation> ElevationDataSource { get; private set; }

        /// <summary>
        /// Null observations stop here before reaching the position source; the elevation overload
        /// has the same guard.
        /// </summary>
        public void Publish(Geographic2DObservation observation)
        {
            if (observation != null)
            {
                this.Geographic2DDataSource.Publish(observation);
            }
        }

        public void Publish(ElevationObservation observation)
        {
            if (observation != null)
            {
                this.ElevationDataSource.Publish(observation);
            }
        }

        /// <summary>
        /// None of the additional-data methods checks for null; each hands the observation straight
        /// to its own source.
        /// </summary>
        public void PublishAdditionalCompassData(HeadingObservation observation)
        {
            this.additionalCompassDataSource.Publish(observation);
        }

        public void PublishAdditionalHeadingData(HeadingObservation observation)
        {
            this.additionalHeadingDataSource.Publish(observation);
        }

        public void PublishAdditionalPitchRollData(PitchRollObservation observation)
        {
            this.additionalPitchRollDataSource.Publish(observation);
        }

        public void PublishAdditionalInclinationData(PitchRollObservation observation)
        {
            this.additionalInclinationDataSource.Publish(observation);
        }

        public void PublishAdditionalElevationData(ElevationObservation observation)
        {
            this.additionalElevationDataSource.Publish(observation);
        }

        public void PublishAdditionalTemperatureData(TemperatureObservation observation)
        {
            this.additionalTemperatureDataSource.Publish(observation);
        }

        public void PublishAdditionalPressureData(PressureObservation observation)
        {
            this.additionalPressureDataSource.Publish(observation);
        }

        public void PublishAdditionalTimeSpansData(TimeSpanObservation observation)
        { 
            this.additionalTimeDataSource.Publish(observation);
        }

        public void PublishAdditionalVelocityHorizontalData(VelocityHorizontalObservation observation)
        {
            this.additionalVelocityDataSource.Publish(observation);
        }
    }
}
