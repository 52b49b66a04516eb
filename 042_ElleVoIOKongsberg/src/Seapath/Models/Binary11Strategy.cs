/*
 * Checks each Binary 11 frame's CRC, decodes it, and publishes each group of values to its own
 * child data source, filtered by status flags and by the validity of each value. The constructor
 * creates all the child sources under the given parent. ApplyConfig turns the configured CRS code
 * into the input CRS. The strategy subscribes to that CRS's Removing event so the geodesy cannot
 * delete it while it is in use. Config arrives from XML through FromXElement or from the dialog
 * through UpdateConfig, and only UpdateConfig raises NotifyConfigChanged. Dispose detaches the
 * Removing handler.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    class Binary11Strategy : SeapathDecodeStrategy
    {
        private readonly DataSource dataSource;
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(2);
        private IGeographic2DCrs geographic2DCrs;
        private readonly DataSource<Geographic2DObservation> inputPositionDataSource;
        private readonly DataSource<Geographic2DObservation> workingPositionDataSource;
        private readonly DataSource<ElevationObservation> ellipsoidHeightDataSource;
        private readonly DataSource<HeaveObservation> heaveDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private readonly DataSource<AngularVelocityObservation> pitchRollHeadingRateDataSource;

        public Binary11Strategy(DataSource dataSource)
        {
            this.dataSource = dataSource;
            Config = new Binary11Config();
            // Starts on WGS84 until a config is applied, so a Removing subscription exists from
            // construction onward.
            InputGeographic2DCrs = Geodesy.Instance.WGS84;

            // The CRS is passed as a lambda that reads InputGeographic2DCrs on each call, so the
            // source follows the CRS after ApplyConfig replaces it.
            inputPositionDataSource =
                Geographic2DDataSource.Create(dataSource.Id, "InputGeographic2D", () => InputGeographic2DCrs,
                    "(Input)");
            dataSource.AddChild(inputPositionDataSource);

            // The working CRS is also resolved lazily, through Geodesy.Instance.Working.
            workingPositionDataSource = Geographic2DDataSource.Create(dataSource.Id, "WorkingGeographic2D",
                () => Geodesy.Instance.Working);
            dataSource.AddChild(workingPositionDataSource);

            ellipsoidHeightDataSource =
                dataSource.AddChild<ElevationObservation>("EllipsoidHeight", "Ellipsoid Height");
            heaveDataSource = dataSource.AddChild<HeaveObservation>("Heave", "Heave");
            linearVelocityDataSource =
                dataSource.AddChild<LinearVelocityObservation>("LinearVelocityInGeographicalFrame",
                    "Linear Velocity (geographical frame)");
            headingDataSource = dataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = dataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            pitchRollHeadingRateDataSource =
                dataSource.AddChild<AngularVelocityObservation>("HeadingRollPitchRate", "Heading-Roll-Pitch Rate");
        }

        #region Object serialization & Overrides

        public override XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("Version", "1.0"), Config.ToXElement("Config"));
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element.Element("Config"));
            ApplyConfig();
        }

        #endregion

        public Binary11Config Config { get; private set; }

        public override RawFileFormat RawFileFormat
        {
            get { return RawFileFormat.Binary; }
        }

        private IGeographic2DCrs InputGeographic2DCrs
        {
            get => geographic2DCrs;
            // Moves the Removing handler from the old CRS to the new one, so only the current CRS
            // is protected against removal and the previous one is left free.
            set
            {
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing -= OnGeodesyRemoving;
                }

                geographic2DCrs = value;
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing += OnGeodesyRemoving;
                }
            }
        }

        void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            // Refuses the removal and puts into the trace message which data source still depends
            // on this CRS.
            e.Value.Message = $"{geographic2DCrs.CrsDescription} is used by {inputPositionDataSource.FullName}.";
            e.Cancel = true;
        }

        public void UpdateConfig(Binary11Config config)
        {
            if (config == null)
            {
                return;
            }

            // Stores a copy, so later edits to the caller's instance, such as the dialog's working
            // copy, do not change live decoding.
            Config = new Binary11Config(config);
            ApplyConfig();
            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            // Looks up the configured code among the available geographic systems. When nothing
            // matches, decoding falls back to WGS84, but Config.GeographicCrsCode keeps the
            // unmatched code.
            InputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode) ?? Geodesy.Instance.WGS84;
        }

        public override StreamDataTransport CreateDataTransport(IOChannel ioChannel)
        {
            return new Binary11DataTransport(ioChannel.StreamResource);
        }

        public override bool Decode(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // A frame that fails the CRC publishes nothing, not even the data sentence, and is
            // reported as not decoded.
            if (!Binary11DataTransport.ValidateCrc(buffer, offset, count))
            {
                return false;
            }

            var message = new Binary11Message(sysTime, buffer, offset, count);
            // With UseSentenceTime set, latency comes from the gap between the system time and the
            // message's UTC timestamp. Otherwise the fixed configured latency is used.
            message.Latency = Config.UseSentenceTime
                ? NmeaSentence.LatencyFromMessageTime(message.SystemTime, message.TimeStamp.UtcDateTime)
                : Config.Latency;


            // Each group is skipped when its status flag marks it invalid, and each observation
            // inside a group must also have valid components. One message can therefore publish
            // some groups and withhold others.
            if (!message.Status.HasFlag(Binary11Status.InvalidHeadingData))
            {
                var heading = message.HeadingObservation;
                if (heading.Heading.IsValid)
                {
                    headingDataSource.Publish(heading);
                }
            }

            // Pitch-roll and the three angular rates are both gated by the single roll-and-pitch
            // flag, and each is checked separately for validity.
            if (!message.Status.HasFlag(Binary11Status.InvalidRollAndPitchData))
            {
                var pitchRoll = message.PitchRollObservation;
                if (pitchRoll.Pitch.IsValid && pitchRoll.Roll.IsValid)
                {
                    pitchRollDataSource.Publish(pitchRoll);
                }

                var angularRate = message.AngularVelocityObservation;
                if (angularRate.PitchVelocity.IsValid && angularRate.RollVelocity.IsValid && angularRate.HeadingVelocity.IsValid)
                {
                    pitchRollHeadingRateDataSource.Publish(angularRate);
                }
            }

            if (!message.Status.HasFlag(Binary11Status.InvalidHeaveAndVerticalVelocityData))
            {
                var heave = message.HeaveObservation;
                if (heave.Heave.IsValid)
                {
                    heaveDataSource.Publish(heave);
                }
            }

            // Ellipsoid height, linear velocity and position all depend on the horizontal position
            // and velocity flag.
            if (!message.Status.HasFlag(Binary11Status.InvalidHorizontalPositionAndVelocityData))
            {
                var height = message.EllipsoidHeightObservation;
                if (height.Elevation.IsValid)
                {
                    ellipsoidHeightDataSource.Publish(height);
                }

                var linearVelocity = message.LinearVelocityObservation;
                if (linearVelocity.XVelocity.IsValid && linearVelocity.YVelocity.IsValid && linearVelocity.ZVelocity.IsValid)
                {
                    linearVelocityDataSource.Publish(linearVelocity);
                }

                // The position is built and published in the input CRS, then converted to the
                // working CRS. The working observation keeps the input's system time and is
                // published only if the conversion yields a valid position.
                var position = message.CreateGeographic2DObservation(InputGeographic2DCrs);
                if (position.Geographic2D.IsValid)
                {
                    inputPositionDataSource.Publish(position);

                    Geographic2D workingPosition = InputGeographic2DCrs.ToWorking(position.Geographic2D);
                    if (workingPosition.IsValid)
                    {
                        workingPositionDataSource.Publish(new Geographic2DObservation(
                            position.SystemTime, workingPosition));
                    }
                }
            }

            // Reached for every frame that passes the CRC, even when every observation was
            // withheld.
            dataSource.PublishDataSentence(message);
            return true;
        }

        public override void Dispose()
        {
            // Detaches the handler so this CRS no longer blocks its own removal once the strategy
            // is disposed.
            if (InputGeographic2DCrs != null)
            {
                InputGeographic2DCrs.Removing -= OnGeodesyRemoving;
            }
        }
    }
}
