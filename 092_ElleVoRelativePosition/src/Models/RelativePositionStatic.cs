/*
 * Turns each total-station observation into a geographic position for one remote target and
 * publishes it on that target. The configured occupation and backsight guidance points give the
 * instrument's position and orientation. RelativePositionStaticAlgorithm applies them to the
 * observed XYZ offset, and the result is matched to a RemoteTarget by code. Config holds the
 * settings: UpdateConfig turns its ids into guidance points and the observer's data source, and
 * UpdateTargets keeps the targets, their data sources and their guidance points in line with it.
 * The observer is created in the constructor and disposed in Unload.
 */
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.RelativePosition.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    internal class RelativePositionStatic : ICalculation, IUniqueName, ILoadable, IWithGuidance
    {
        #region Constants

        /// <summary>
        /// ToXElement writes this as the Type attribute, and
        /// RelativePositionStaticCalculationFactory compares against it to decide whether an
        /// element belongs to this class.
        /// </summary>
        internal static readonly string CalculationType = "RelativePositionStatic";
        internal static readonly string CalculationTypeDisplayName = "Relative position (static)";

        #endregion

        #region Construction

        public RelativePositionStatic(Guid id)
        {
            Id = id;
            Name = CalculationTypeDisplayName;
            Config = new RelativePositionStaticConfig();

            // DataSource must exist before the next lines, because the "Targets" child that every
            // RemoteTarget's data source is attached to hangs off it.
            DataSource = DataSourceFactory.Create(this);

            remoteTargets = new List<RemoteTarget>();
            targetsDataSource = DataSource.AddChild("Targets");

            ViewModelFactory = new RelativePositionStaticViewModelFactory(this);

            totalStationObserver = new ObservationObserverEx<TotalStationObservation>(OnTotalStationObservation);
            GuidanceObject = new GuidanceObject(this);
        }

        /// <summary>
        /// The Guid constructor runs first, so the Id comes from the element's Id attribute and
        /// Config starts as a default before the element overwrites it; targets and guidance points
        /// are resolved later by Load and OnLoaded.
        /// </summary>
        public RelativePositionStatic(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Debug.Assert(Config != null, "Config != null");
            Config.FromXElement(element);
        }

        public XElement ToXElement(XName name)
        {
            Debug.Assert(Config != null);

            // Config writes its own settings into the element, and Version, Type and Id are added
            // on top so the factory and the XElement constructor can read them back.
            var result = Config.ToXElement(name);
            result.Add(
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id)
            );

            return result;
        }

        /// <summary>
        /// Config is updated in place from the element and then passed to UpdateConfig as the same
        /// object, so targets, guidance points and the observer source are all resolved again.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Debug.Assert(Config != null);
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        #endregion

        #region Implementation of IUniqueName

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Color Color { get; set; }

        #endregion

        #region Implementation of ILoggable

        public DataSource DataSource { get; private set; }

        #endregion

        #region Implementation of ICalculation

        public TextItem TextItem { get; private set; }

        public GuidanceObject GuidanceObject { get; }

        public RelativePositionStaticConfig Config { get; private set; }

        public ICalculationViewModelFactory ViewModelFactory { get; private set; }
        public IReadOnlyList<RemoteTarget> RemoteTargets
        {
            get
            {
                return remoteTargets;
            }
        }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Implementation of ILoadable

        /// <summary>
        /// Only the target list is built here; guidance points and the observer's data source are
        /// resolved afterwards in OnLoaded through UpdateConfig.
        /// </summary>
        public void Load()
        {
            Debug.Assert(Config != null, "Config != null");
            UpdateTargets(Config);
        }

        public void OnLoaded()
        {
            UpdateConfig(Config);
        }

        /// <summary>
        /// Disposing and clearing the observer stops observations; UpdateConfig dereferences it, so
        /// it must not run after this.
        /// </summary>
        public void Unload()
        {
            if (totalStationObserver != null)
            {
                totalStationObserver.Dispose();
                totalStationObserver = null;
            }
        }

        public void OnUnloaded()
        {
        }

        #endregion

        /// <summary>
        /// Returns null for a null id or when no IGuidancePoint in the guidance service has that
        /// id; otherwise returns the first match.
        /// </summary>
        public static IGuidancePoint FindGuidancePoint(Guid? id)
        {
            if (!id.HasValue) return null;
            return IoC.Get<IGuidanceObjectService>().AllItems
                .OfType<IGuidancePoint>()
                .FirstOrDefault(i => i.Id == id);
        }

        /// <summary>
        /// UpdateTargets is given the new config directly, so the target sync does not depend on
        /// Config, which is assigned last. An id that resolves to nothing leaves its guidance point
        /// field null.
        /// </summary>
        internal void UpdateConfig(RelativePositionStaticConfig config)
        {
            // update properties
            Name = config.Name;
            backsightGuidancePoint = FindGuidancePoint(config.BacksightGuidancePointId);
            occupationGuidancePoint = FindGuidancePoint(config.OccupationGuidancePointId);

            totalStationObserver.DataSource = RealTimeObservationService.FindDataSource<TotalStationObservation>(config.TotalStationDataSourceId);
            UpdateTargets(config);

            Config = config;
        }

        /// <summary>
        /// Pairs current targets with configured ones by Id. For example, with current targets A
        /// and B and configured A and C, A takes its new settings, B is removed and C is created
        /// and added.
        /// </summary>
        private void UpdateTargets(RelativePositionStaticConfig config)
        {
            Debug.Assert(config != null, "config != null");

            // update RemoteTargets
            var joined = remoteTargets.FullOuterJoin(config.RemoteTargets, (i, o) => i.Id == o.Id).ToList();
            foreach (var pair in joined)
            {
                Debug.Assert(pair.Item1 != null || pair.Item2 != null,
                    "pair.Item1 != null || pair.Item2 != null");
                if (pair.Item1 == null)
                {
                    // add
                    AddRemoteTarget(new RemoteTarget(pair.Item2));
                }
                else if (pair.Item2 == null)
                {
                    // remove
                    RemoveRemoteTarget(pair.Item1);
                }
                else
                {
                    // Apply config
                    pair.Item1.ApplyConfig(pair.Item2);
                }
            }
        }

        /// <summary>
        /// The Contains check makes adding a known target a no-op; otherwise the target is listed
        /// under the lock and its data source and guidance point are attached under Targets and
        /// GuidanceObject.
        /// </summary>
        private void AddRemoteTarget(RemoteTarget value)
        {
            if (remoteTargets.Contains(value)) return;
            lock (remoteTargets)
            {
                remoteTargets.Add(value);
            }

            targetsDataSource.AddChild(value.DataSource);
            GuidanceObject.AddChild(value.GuidancePoint);
        }

        /// <summary>
        /// Mirrors AddRemoteTarget: an unknown target is ignored; otherwise it is removed from the
        /// list and its data source and guidance point are detached.
        /// </summary>
        private void RemoveRemoteTarget(RemoteTarget value)
        {
            if (!remoteTargets.Contains(value)) return;
            lock (remoteTargets)
            {
                remoteTargets.Remove(value);
            }

            targetsDataSource.RemoveChild(value.DataSource);
            GuidanceObject.RemoveChild(value.GuidancePoint);
        }

        private Geographic2D GetBacksightGeographic2D()
        {
            if (backsightGuidancePoint == null) return Geographic2D.Invalid;
            return (Geographic2D)backsightGuidancePoint.Geographic2D;
        }

        private Length GetBacksightElevation()
        {
            if (backsightGuidancePoint == null) return Length.Invalid;
            return backsightGuidancePoint.Elevation;
        }

        private Geographic2D GetOccupationGeographic2D()
        {
            if (occupationGuidancePoint == null) return Geographic2D.Invalid;
            return (Geographic2D)occupationGuidancePoint.Geographic2D;
        }

        private Length GetOccupationElevation()
        {
            if (occupationGuidancePoint == null) return Length.EmptyElevation;
            return occupationGuidancePoint.Elevation;
        }

        /// <summary>
        /// Nothing is published unless both the backsight and occupation points are resolved and a
        /// target's Code equals the observation's Code.
        /// </summary>
        private void OnTotalStationObservation(object sender, TotalStationObservation observation)
        {
            if (observation == null) return;

            try
            {
                observation.ToXyz(out var x, out var y, out var z);

                var backsight = GetBacksightGeographic2D();
                var occupation = GetOccupationGeographic2D();

                if (backsight.IsInvalid || occupation.IsInvalid) return;

                var occupationHeight = GetOccupationElevation();

                if (occupationHeight.IsInvalid) occupationHeight = Length.Empty;

                // The azimuth from the occupation point to the backsight is passed as the
                // reference azimuth that rotates the observed XYZ.
                var backsightAzimuth = occupation.AzimuthTo(backsight);

                // The height passed is the occupation elevation minus Config.HeightOfInstrument.
                // For example, 10 m and 1.5 m give 8.5 m.
                var trgGeographic3D = RelativePositionStaticAlgorithm.DoCalc(occupation, occupationHeight - Config.HeightOfInstrument, backsightAzimuth, x, y, z);

                // Lever arms are given in a local Cartesian frame around this fixed origin, not
                // around the occupation point.
                var xyzCoordConverter = new LocalCartesian(
                    new Geographic3D(
                        Latitude.FromDMS(16, 3, 54.616, LatitudeHemisphere.North),
                        Longitude.FromDMS(16, 36, 11.681, LongitudeHemisphere.West),
                        Length.Empty),
                    Geodesy.Instance.Working.Ellipsoid
                    );

                var remoteTarget = remoteTargets.FirstOrDefault(i => i.Code == observation.Code);
                if (remoteTarget != null)
                {
                    // Publish observations
                    var geog2D = new Geographic2D(trgGeographic3D.Lat, trgGeographic3D.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
                    // The target's Height is taken off the computed elevation, so 12.0 m with a
                    // 2.0 m height publishes 10.0 m.
                    var elevation = trgGeographic3D.Elevation - remoteTarget.Height;
                    remoteTarget.Publish(new ElevationObservation(observation.SystemTime, elevation));
                    remoteTarget.Publish(new Geographic2DObservation(observation.SystemTime, geog2D));
                    // The same position, converted to the local frame, is published as a lever arm
                    // with only X, Y and Z set.
                    var leverArmEaNoAdNoEl = xyzCoordConverter.Forward(new Geographic3D(geog2D, elevation));
                    remoteTarget.Publish(new LeverArmObservation(observation.SystemTime, leverArmEaNoAdNoEl.X, leverArmEaNoAdNoEl.Y, leverArmEaNoAdNoEl.Z, null, null, null));

                    remoteTarget.UpdateGuidancePoint(geog2D, elevation);
                }


            }
            catch (Exception)
            {

            }
        }

        #region Private fields

        private ObservationObserverEx<TotalStationObservation> totalStationObserver;
        private IGuidancePoint backsightGuidancePoint;
        private IGuidancePoint occupationGuidancePoint;

        private readonly List<RemoteTarget> remoteTargets;
        private readonly DataSource targetsDataSource;

        #endregion
    }
}
