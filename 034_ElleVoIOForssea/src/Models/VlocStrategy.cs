/*
 * Decodes VLOC sentences and publishes their observations into a tree of data sources. Every
 * sentence feeds a visual position source and, when its MEMS angles are valid, a MEMS pitch-roll
 * source; per-marker sources exist only for configured marker ids. ApplyConfig keeps the
 * per-marker sources in step with Config.MarkerIdValues and restarts the stale timer. It runs only
 * from FromXElement and UpdateConfig, so until one of them is called no marker sources exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Forssea.Models
{
    /// <summary>
    /// Owns a child data source named by the marker id, with five observation streams beneath it;
    /// each publish method drops null observations and ones with an Invalid required value.
    /// </summary>
    class CameraMarkerDataSource
    {
        private readonly DataSource dataSource;
        private readonly DataSource<HeadingObservation> absHeadingDataSource;
        private readonly DataSource<PitchRollObservation> absPitchRollDataSource;
        private readonly DataSource<YawObservation> yawDataSource;
        private readonly DataSource<PitchRollObservation> relPitchRollDataSource;
        private readonly DataSource<LeverArmObservation> positionDataSource;

        public CameraMarkerDataSource(int markerId, DataSource parentDataSource)
        {
            MarkerId = markerId;
            dataSource = parentDataSource.AddChild($"{MarkerId}");
            absHeadingDataSource = dataSource.AddChild<HeadingObservation>("AbsoluteHeading", "Absolute Heading");
            absPitchRollDataSource = dataSource.AddChild<PitchRollObservation>("AbsolutePitchRoll", "Absolute Pitch-Roll");
            yawDataSource = dataSource.AddChild<YawObservation>("Yaw", "Yaw");
            relPitchRollDataSource = dataSource.AddChild<PitchRollObservation>("RelativePitchRoll", "Relative Pitch-Roll");
            positionDataSource = dataSource.AddChild<LeverArmObservation>("ObservedLeverArm-CameraFrame");
        }


        public int MarkerId { get; }

        public void Publish(HeadingObservation observation)
        {
            if (observation == null || !observation.Heading.IsValid)
                return;
            absHeadingDataSource.Publish(observation);
        }

        /// <summary>
        /// Takes the same type as PublishRelative(PitchRollObservation), so the method name decides
        /// whether the observation goes to the absolute or the relative stream.
        /// </summary>
        public void Publish(PitchRollObservation observation)
        {
            if (observation == null || !observation.Pitch.IsValid || !observation.Roll.IsValid)
                return;
            absPitchRollDataSource.Publish(observation);
        }

        public void PublishRelative(YawObservation observation)
        {
            if (observation == null || !observation.Yaw.IsValid)
                return;
            yawDataSource.Publish(observation);
        }

        public void PublishRelative(PitchRollObservation observation)
        {
            if (observation == null || !observation.Pitch.IsValid || !observation.Roll.IsValid)
                return;
            relPitchRollDataSource.Publish(observation);
        }

        public void Publish(LeverArmObservation observation)
        {
            if (observation == null || !observation.X.IsValid || !observation.Y.IsValid || !observation.Z.IsValid)
                return;
            positionDataSource.Publish(observation);
        }

        /// <summary>
        /// Detaches this marker's whole subtree from its parent source.
        /// </summary>
        public void Cleanup()
        {
            dataSource.Parent.RemoveChild(dataSource);
        }

    }
    class VlocStrategy : ForrseaStrategyBase
    {
        private readonly DataSource markersDataSource;
        private readonly DataSource<VisualPositionObservation> visionPositionDataSource;
        private readonly Dictionary<int, CameraMarkerDataSource> markerDataSources;

        private readonly DataSource<PitchRollObservation> cameraPitchRollDataSource;

        public VlocStrategy(IUniqueName parent) : base(parent, "V-LOC", typeof(VLocMessage))
        {
            visionPositionDataSource = DataSource.AddChild<VisualPositionObservation>("VisualPositionObservation", "Visual Position");
            cameraPitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "MEMS Pitch-Roll");
            markersDataSource = DataSource.AddChild("Markers", "Markers");
            markerDataSources = new Dictionary<int, CameraMarkerDataSource>();

            Config = new VLocConfig();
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

        public VLocConfig Config { get; private set; }

        /// <summary>
        /// Ignores null; otherwise replaces Config with a new VLocConfig built from the argument
        /// and reapplies it.
        /// </summary>
        public void UpdateConfig(VLocConfig config)
        {
            if (config == null)
                return;

            Config = new VLocConfig(config);
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            StaleDataMonitor.StartTimer(Config.ExpectedUpdateFrequency);

            // Where is evaluated lazily while the dictionary fills, so an id listed twice is
            // already present on its second appearance and is added once. Example: with sources
            // for {1, 2} and a config of {2, 3}, this loop adds 3 and the next loop removes 1.
            foreach (var markerId in Config.MarkerIdValues.Where(markerId => !markerDataSources.ContainsKey(markerId)))
                markerDataSources.Add(markerId, new CameraMarkerDataSource(markerId, markersDataSource));

            //cleanup unwanted markers
            foreach (var markerId in markerDataSources.Keys.Except(Config.MarkerIdValues).ToList())
            {
                // The keys were copied with ToList, so removing entries here does not change the
                // collection being enumerated; Cleanup detaches the data sources before the entry
                // goes.
                if (!markerDataSources.TryGetValue(markerId, out var cameraMarkerDataSource))
                    continue;
                cameraMarkerDataSource.Cleanup();
                markerDataSources.Remove(markerId);
            }
        }

        /// <summary>
        /// A malformed sentence throws from the VLocMessage constructor before anything is
        /// published or the stale timer is reset; otherwise returns true.
        /// </summary>
        public override bool Decode(System.TimeSpan systemTime, string[] split, byte[] data)
        {
            // The initializer runs after the constructor, so the configured fixed latency replaces
            // the sentence-based latency.
            var m = new VLocMessage(systemTime, split)
            {
                Latency = Config.Latency,
                Data = data
            };
            if (Config.UseSentenceTime)
                m.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, m.MessageUtc);

            // Reset only after a successful parse, so a stream of unparsable sentences still lets
            // the monitor go stale.
            StaleDataMonitor.PetTheDog();

            var cameraPrObs = m.GetCameraPitchRollObservation();
            if (cameraPrObs != null)
            {
                cameraPitchRollDataSource.Publish(cameraPrObs);
            }

            var vpoObs = m.GetVisualPositionObservation();
            visionPositionDataSource.Publish(vpoObs);

            // Sentences for unconfigured marker ids still feed the two sources above but skip
            // per-marker publishing.
            if (markerDataSources.TryGetValue(m.MarkerId, out var cameraMarkerDataSource))
            {
                var obs = m.GetAbsoluteHeadingObservation();
                if (obs != null)
                    cameraMarkerDataSource.Publish(obs);

                var obs2 = m.GetAbsoluteMarkerPitchRollObservation();
                if (obs2 != null)
                    cameraMarkerDataSource.Publish(obs2);

                var obs3 = m.GetRelativeYawObservation();
                if (obs3 != null)
                    cameraMarkerDataSource.PublishRelative(obs3);

                var obs4 = m.GetRelativeMarkerPitchRollObservation();
                if (obs4 != null)
                    cameraMarkerDataSource.PublishRelative(obs4);

                var obs5 = m.GetLeverArmObservation();
                if (obs5 != null)
                    cameraMarkerDataSource.Publish(obs5);
            }

            // Listeners are notified only after all of this sentence's observations were
            // published.
            NotifyNewDataSentence(m);
            return true;
        }
    }
}
