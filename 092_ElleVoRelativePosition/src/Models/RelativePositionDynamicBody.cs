/*
 * Turns each total station observation into a geographic position for one remote target on a
 * moving body. For each observation, the latest body position, elevation, heading, pitch and roll
 * are read from bodyStateObserver with a 5-second age limit. The target is chosen by the
 * observation's code, and RelativePositionDynamicBodyAlgorithm.DoCalc combines these values with
 * the configured calibration. The result is published on that target and moved to its guidance
 * point. UpdateConfig points both observers at the configured data sources and reconciles
 * remoteTargets with the configured targets by Id. Unload disposes both observers.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.RelativePosition.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using Angle = ElleVo.Common.Units.Angle;
using Length = ElleVo.Common.Units.Length;

namespace ElleVo.RelativePosition.Models
{
    internal class RelativePositionDynamicBody : ICalculation, IUniqueName, ILoadable, IWithGuidance
    {
        internal static readonly string CalculationType = "RelativePositionDynamicBody";
        internal static readonly string CalculationTypeDisplayName = "Relative position (dynamic body)";
        private const string RelativePositionDataSourceId = "RelativePositionDynamicBody";
        /// <summary>
        /// Body state that is this old or older counts as missing in the Get* helpers.
        /// </summary>
        private static readonly TimeSpan MaxBodyAge = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Calls OnTotalStationObservation for each observation from the data source chosen in
        /// UpdateConfig; Unload disposes it and sets it to null.
        /// </summary>
        private ObservationObserverEx<TotalStationObservation> totalStationObserver;
        /// <summary>
        /// Holds the latest position, elevation, heading and pitch/roll observations that the Get*
        /// helpers read.
        /// </summary>
        private BodySnapshotObserver bodyStateObserver;
        private List<RemoteTarget> remoteTargets;
        private readonly DataSource targetsDataSource;

        public RelativePositionDynamicBody(Guid id)
        {
            Id = id;
            Name = CalculationTypeDisplayName;
            Config = new RelativePositionDynamicBodyConfig();
            DataSource = DataSourceFactory.Create(this);
            remoteTargets = new List<RemoteTarget>();

            targetsDataSource = DataSource.AddChild("Targets");

            ViewModelFactory = new RelativePositionDynamicBodyViewModelFactory(this);
            bodyStateObserver = new BodySnapshotObserver();
            totalStationObserver = new ObservationObserverEx<TotalStationObservation>(OnTotalStationObservation);
            GuidanceObject = new GuidanceObject(this);
        }

        /// <summary>
        /// Replaces the list directly without attaching data sources or guidance points;
        /// UpdateTargets later matches these targets by Id, so a configured target already here is
        /// reconfigured rather than added again.
        /// </summary>
        public RelativePositionDynamicBody WithTargets(params RemoteTarget[] targets)
        {
            remoteTargets = targets.ToList();
            return this;
        }

        /// <summary>
        /// The Id attribute is read first through the Guid constructor, and the explicit Guid
        /// conversion throws if the attribute is absent; Config then reads the remaining settings
        /// from the same element.
        /// </summary>
        public RelativePositionDynamicBody(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Config.FromXElement(element);
        }

        /// <summary>
        /// Config writes the settings, and the Version, Type and Id attributes are added to its
        /// element so the XElement constructor can read the Id back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", 1.0),
                        new XAttribute("Type", CalculationType),
                        new XAttribute("Id", Id));
            return element;
        }

        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        #region ICalculation
        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Color Color { get; set; }

        public DataSource DataSource { get; private set; }
        public TextItem TextItem { get; private set; }
        public GuidanceObject GuidanceObject { get; }
        public RelativePositionDynamicBodyConfig Config { get; private set; }
        public ICalculationViewModelFactory ViewModelFactory { get; private set; }
        public event EventHandler ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only reconciles targets; the observers get their data sources later, when OnLoaded runs
        /// UpdateConfig, whose second UpdateTargets pass matches by Id and just reapplies each
        /// target's config.
        /// </summary>
        public void Load()
        {
            UpdateTargets(Config);
        }

        public void OnLoaded()
        {
            UpdateConfig(Config);
        }

        /// <summary>
        /// Observers are set to null after disposal, so a second call does nothing; UpdateConfig
        /// dereferences both, so it must not run after this.
        /// </summary>
        public void Unload()
        {
            if (totalStationObserver != null)
            {
                totalStationObserver.Dispose();
                totalStationObserver = null;
            }

            if (bodyStateObserver != null)
            {
                bodyStateObserver.Dispose();
                bodyStateObserver = null;
            }
        }

        public void OnUnloaded()
        {
        }

        /// <summary>
        /// Each observer is repointed at the data source that RealTimeObservationService finds for
        /// the configured id, targets are reconciled, and the new config is stored last.
        /// </summary>
        internal void UpdateConfig(RelativePositionDynamicBodyConfig config)
        {
            Name = config.Name;
            bodyStateObserver.DataSource = RealTimeObservationService.FindBodyStateDataSource(config.ReferenceBodyStateDataSourceId);
            totalStationObserver.DataSource = RealTimeObservationService.FindDataSource<TotalStationObservation>(config.TotalStationDataSourceId);
            UpdateTargets(config);
            Config = config;
        }

        private void UpdateTargets(RelativePositionDynamicBodyConfig config)
        {
            // Pairs current targets with configured ones by Id, and ToList collects all pairs
            // before the loop changes remoteTargets. Example: current {A,B} and configured {B,C}
            // give (A,null), which is removed, (B,B), which is reconfigured, and (null,C), which
            // is added.
            foreach (var p in remoteTargets.FullOuterJoin(config.RemoteTargets, (i, o) => i.Id == o.Id).ToList())
            {
                if (p.Item1 == null)
                {
                    AddRemoteTarget(new RemoteTarget(p.Item2));
                }
                else if (p.Item2 == null)
                {
                    RemoveRemoteTarget(p.Item1);
                }
                else
                {
                    p.Item1.ApplyConfig(p.Item2);
                }
            }
        }

        /// <summary>
        /// A target already in the list is ignored; otherwise it is added under the list lock, and
        /// its data source and guidance point are attached under this calculation's.
        /// </summary>
        private void AddRemoteTarget(RemoteTarget value)
        {
            if (remoteTargets.Contains(value))
                return;

            lock (remoteTargets)
                remoteTargets.Add(value);
            targetsDataSource.AddChild(value.DataSource);
            GuidanceObject.AddChild(value.GuidancePoint);
        }

        /// <summary>
        /// A target not in the list is ignored; otherwise its data source and guidance point are
        /// detached along with it.
        /// </summary>
        private void RemoveRemoteTarget(RemoteTarget value)
        {
            if (!remoteTargets.Contains(value))
                return;

            lock (remoteTargets)
                remoteTargets.Remove(value);
            targetsDataSource.RemoveChild(value.DataSource);
            GuidanceObject.RemoveChild(value.GuidancePoint);
        }

        /// <summary>
        /// Returns Geographic2D.Invalid when no fix has arrived or the last one is at least maxAge
        /// old; with 5 s, a fix 4.9 s old is used and one 5.0 s old is not. The other helpers apply
        /// the same rule with their own empty value.
        /// </summary>
        private Geographic2D GetBodyGeographic2D(TimeSpan maxAge)
        {
            if (bodyStateObserver.LatestGeographic2DObservation == null || bodyStateObserver.LatestGeographic2DObservation.Age >= maxAge)
                return Geographic2D.Invalid;
            return bodyStateObserver.LatestGeographic2DObservation.Geographic2D;
        }

        private Length GetBodyElevation(TimeSpan maxAge)
        {
            if (bodyStateObserver.LatestElevationObservation == null || bodyStateObserver.LatestElevationObservation.Age >= maxAge)
                return Length.Empty;
            return bodyStateObserver.LatestElevationObservation.Elevation;
        }

        private Angle GetBodyHeading(TimeSpan maxAge)
        {
            if (bodyStateObserver.LatestHeadingObservation == null || bodyStateObserver.LatestHeadingObservation.Age >= maxAge)
                return Angle.Empty;
            return bodyStateObserver.LatestHeadingObservation.Heading;
        }

        private Angle GetBodyPitch(TimeSpan maxAge)
        {
            if (bodyStateObserver.LatestPitchRollObservation == null || bodyStateObserver.LatestPitchRollObservation.Age >= maxAge)
                return Angle.Empty;
            return bodyStateObserver.LatestPitchRollObservation.Pitch;
        }

        private Angle GetBodyRoll(TimeSpan maxAge)
        {
            if (bodyStateObserver.LatestPitchRollObservation == null || bodyStateObserver.LatestPitchRollObservation.Age >= maxAge)
                return Angle.Empty;
            return bodyStateObserver.LatestPitchRollObservation.Roll;
        }

        /// <summary>
        /// Returns without publishing when the observation is null, when body position or heading
        /// is stale or invalid, or when no target code matches; any exception thrown while
        /// processing is caught, so nothing is published for that observation.
        /// </summary>
        private void OnTotalStationObservation(object sender, TotalStationObservation observation)
        {
            if (observation == null)
                return;

            try
            {
                var bodyGeographic2D = GetBodyGeographic2D(MaxBodyAge);
                var bodyElevation = GetBodyElevation(MaxBodyAge);
                var bodyHeading = GetBodyHeading(MaxBodyAge);
                var bodyPitch = GetBodyPitch(MaxBodyAge);
                var bodyRoll = GetBodyRoll(MaxBodyAge);

                // Position and heading are required, while elevation, pitch and roll fall back to
                // empty values.
                if (bodyGeographic2D.IsInvalid || bodyHeading.IsInvalid)
                    return;

                if (bodyElevation.IsInvalid)
                    bodyElevation = Length.Empty;
                if (bodyPitch.IsInvalid)
                    bodyPitch = Angle.Empty;
                if (bodyRoll.IsInvalid)
                    bodyRoll = Angle.Empty;

                // Only the first target whose Code equals the observation's code receives the
                // result.
                var target = remoteTargets.FirstOrDefault(i => i.Code == observation.Code);

                if (target != null)
                {
                    // The target's Height is subtracted from the vertical component of the
                    // measured vector before the transform.
                    observation.ToXyz(out var sbX, out var sbY, out var sbZ);
                    sbZ -= target.Height;

                    // Calibration X/Y/Z and angles fill the body-offset and mounting-rotation
                    // parameters, and the measured vector fills the instrument vector; tbX/tbY/tbZ
                    // return the target's offset in the body frame.
                    var tbGeographic3D = RelativePositionDynamicBodyAlgorithm.DoCalc(bodyGeographic2D,
                                           bodyElevation,
                                           bodyPitch,
                                           bodyRoll,
                                           bodyHeading,
                                           Config.Calibration.X,
                                           Config.Calibration.Y,
                                           Config.Calibration.Z,
                                           Config.Calibration.Alpha,
                                           Config.Calibration.Beta,
                                           Config.Calibration.Gamma,
                                           sbX,
                                           sbY,
                                           sbZ,
                                           out var tbX,
                                           out var tbY,
                                           out var tbZ);

                    // Lat and lon are rebuilt in the working geographic CRS, elevation is
                    // published separately, and the guidance point is updated after the three
                    // observations.
                    var tbGeographic2D = new Geographic2D(tbGeographic3D.Lat, tbGeographic3D.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
                    target.Publish(new ElevationObservation(observation.SystemTime, tbGeographic3D.Elevation));
                    target.Publish(new Geographic2DObservation(observation.SystemTime, tbGeographic2D));
                    target.Publish(new LeverArmObservation(observation.SystemTime, tbX, tbY, tbZ));
                    target.UpdateGuidancePoint(tbGeographic2D, tbGeographic3D.Elevation);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
