/*
 * Turns split S90 sentence fields into observations. Decode builds an S90Message and publishes a
 * valid position, negated depth as elevation, speed over ground and course over ground to child
 * data sources under the base DataSource. UpdateConfig and FromXElement both end in ApplyConfig,
 * which resolves the input CRS from the configured code and sets the latency. While a CRS is
 * current, the strategy listens to its Removing event and vetoes it, and Dispose drops that
 * listener.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Kongsberg.S90.Models
{
    internal class S90DecodeStrategy : Stm.Models.StmStrategyBase
    {
        /// <summary>
        /// Publishes latitude/longitude pairs in the CRS it is given through InputGeographic2DCrs.
        /// </summary>
        private readonly Geographic2DInputDataSource _geographic2DDataSource;

        private readonly DataSource<ElevationObservation> _elevationDataSource;
        private readonly DataSource<SpeedObservation> _speedOverGroundDataSource;
        private readonly DataSource<HeadingObservation> _courseOverGroundDataSource;

        private IGeographic2DCrs _geographic2DCrs;

        public S90DecodeStrategy(IUniqueName parent) : base(parent, "S90", typeof(S90Message))
        {
            // This goes through the property setter, so the WGS84 Removing event is already
            // subscribed before any config is read.
            InputGeographic2DCrs = Geodesy.Instance.WGS84;

            Config = new S90Config();

            // The position source is built with the CRS current at construction; later config
            // changes pass the configured CRS on to it.
            _geographic2DDataSource = new Geographic2DInputDataSource(DataSource, InputGeographic2DCrs);
            _elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            _speedOverGroundDataSource = DataSource.AddChild<SpeedObservation>("SpeedOverGround", "Speed over ground");
            _courseOverGroundDataSource = DataSource.AddChild<HeadingObservation>("CourseOverGround",
                                                                                  "Course over ground");
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element);
            ApplyConfig();
        }

        public S90Config Config { get; private set; }

        /// <summary>
        /// A null argument is ignored and the current settings stay in place. Otherwise a new
        /// S90Config is built from the argument and applied at once.
        /// </summary>
        public void UpdateConfig(S90Config config)
        {
            if (config == null)
                return;

            Config = new S90Config(config);

            ApplyConfig();
        }

        private void ApplyConfig()
        {
            // If no system matches the saved code, the input CRS falls back to WGS84.
            InputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == Config.Geographic2DCrsCode)
                                   ?? Geodesy.Instance.WGS84;
            // The position source holds its own CRS reference, so it has to be told of each
            // change.
            _geographic2DDataSource.InputGeographic2DCrs = InputGeographic2DCrs;
            Latency = Config.Latency;
        }

        public IGeographic2DCrs InputGeographic2DCrs
        {
            get { return _geographic2DCrs; }
            // The Removing handler moves from the old CRS to the new one, so only the current CRS
            // is protected. A null value leaves no subscription.
            set
            {
                if (_geographic2DCrs != null)
                    _geographic2DCrs.Removing -= OnGeodesyRemoving;

                _geographic2DCrs = value;

                if (_geographic2DCrs != null)
                    _geographic2DCrs.Removing += OnGeodesyRemoving;
            }
        }

        /// <summary>
        /// Cancels removal of the CRS in use. The reason is given as a message of the form "&lt;CRS
        /// description&gt; is used by &lt;data source full name&gt;."
        /// </summary>
        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            e.Value.Message = string.Format("{0} is used by {1}.",
                                            _geographic2DCrs.CrsDescription, DataSource.FullName);
            e.Cancel = true;
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var sentence = new S90Message(systemTime, split) { Latency = Latency, Data = data };
            // With UseSentenceTime, the latency comes from the gap between the system time and the
            // sentence's UTC time. This replaces the configured latency set just above.
            if (Config.UseSentenceTime)
            {
                sentence.Latency = NavViewCore.Observations.NmeaSentence.LatencyFromMessageTime(systemTime, sentence.UtcDateTime);
            }
            var latitude = sentence.Latitude;
            if (latitude.IsValid)
            {
                var longitude = sentence.Longitude;
                if (longitude.IsValid)
                {
                    _geographic2DDataSource.Publish(sentence.ActualSystemTime, sentence.Latitude, sentence.Longitude);
                }
            }

            var depth = sentence.Depth;
            // Depth is optional in the message. A present, valid depth is published with its sign
            // flipped, so a depth of 12.5 m becomes an elevation of -12.5 m.
            if (depth != null)
            {
                if (depth.Value.IsValid)
                    _elevationDataSource.Publish(
                        new ElevationObservation(sentence.ActualSystemTime, sentence.Depth.Value.Inverse()));
            }

            if (sentence.SpeedOverGround.IsValid)
            {
                _speedOverGroundDataSource.Publish(new SpeedObservation(sentence.ActualSystemTime,
                                                                          sentence.SpeedOverGround));
            }

            if (sentence.CourseOverGround.IsValid)
            {
                _courseOverGroundDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime,
                                                                             sentence.CourseOverGround));
            }

            // The watchdog and the notification run for every sentence that gets this far, even
            // one with no valid fields. The method returns true unless something above threw.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(sentence);
            return true;
        }

        public override void Dispose()
        {
            // Removes the handler so the CRS no longer holds this strategy or vetoes its own
            // removal.
            if (InputGeographic2DCrs != null)
                InputGeographic2DCrs.Removing -= OnGeodesyRemoving;

            base.Dispose();
        }
    }
}
