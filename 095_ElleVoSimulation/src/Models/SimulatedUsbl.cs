/*
 * Simulates an underwater acoustic positioning sensor by publishing one UsblObservation per
 * qualifying target on each simulation step. The constructor wires a forwarding observer so
 * hydrophone position, elevation and heading samples flow into three time-keyed interpolators. For
 * transponder targets, DoSimulation reads the hydrophone state at a latency-shifted time, moves it
 * by the mounting offsets and measures the offset to the simulated target. For relative targets,
 * it adds Gaussian noise to a fixed offset instead. XML load and save round-trip the offsets, the
 * hydrophone source and the target list, while OnLoaded and Unload start and stop the hydrophone
 * observer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Collections;

namespace ElleVo.Simulation.Models
{
    class SimulatedUsbl : SimulationStrategyBase
    {
        #region Constants
        public const string DefaultName = "Simulated USBL";
        public const string DefaultTypeName = "USBL";
        #endregion

        #region Member Variables

        private UsblDataSource usblObsDataSource;

        private List<UsblTargetSimulation> targetSimulations;
        /// <summary>
        /// Used only by relative targets to add per-axis measurement noise.
        /// </summary>
        private GaussianRandom gaussianRandom;
        private Engineering3D offsets;

        private BodyForwardingObserver hydrophoneObserver;
        /// <summary>
        /// Each interpolator is keyed by the observation's SystemTime and is filled only through
        /// the hydrophone observer callbacks assigned in the constructor.
        /// </summary>
        private ConcurrentLinearInterpolator<Geographic2DObservation> hydrophoneGeographic2Ds;
        private ConcurrentLinearInterpolator<ElevationObservation> hydrophoneElevations;
        private ConcurrentLinearInterpolator<HeadingObservation> hydrophoneHeadings;
        #endregion

        public SimulatedUsbl()
        {
            // Seeding from the tick count means two instances created within the same tick produce
            // the same noise sequence.
            var random = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(random));
            Name = DefaultName;
            TypeName = DefaultTypeName;
            Id = Guid.NewGuid();
            Interval = TimeSpan.FromSeconds(2);
            Offsets = new Engineering3D();
            targetSimulations = new List<UsblTargetSimulation>();
            // Exposing the USBL source as DataSource lets observations passed to Publish in
            // DoSimulation reach consumers of this simulation.
            usblObsDataSource = UsblDataSource.Create(this, false);
            DataSource = usblObsDataSource;

            hydrophoneGeographic2Ds = new ConcurrentLinearInterpolator<Geographic2DObservation>(o => o.SystemTime, UsblTargetSimulation.MaximumLatency);
            hydrophoneElevations = new ConcurrentLinearInterpolator<ElevationObservation>(o => o.SystemTime, UsblTargetSimulation.MaximumLatency);
            hydrophoneHeadings = new ConcurrentLinearInterpolator<HeadingObservation>(o => o.SystemTime, UsblTargetSimulation.MaximumLatency);
            hydrophoneObserver = new BodyForwardingObserver();
            hydrophoneObserver.Geographic2DObservationNotification = (o) => { hydrophoneGeographic2Ds.Add(o); };
            hydrophoneObserver.ElevationObservationNotifcation = (o) => { hydrophoneElevations.Add(o); };
            hydrophoneObserver.HeadingObservationNotification = (o) => { hydrophoneHeadings.Add(o); };
        }

        /// <summary>
        /// Chaining to this() guarantees the observer and interpolators exist before the XML is
        /// applied. A missing or unreadable hydrophone element leaves the observer unconfigured,
        /// and a target entry that fails to parse is dropped without affecting the others. The
        /// TargetSimulations element must be present.
        /// </summary>
        public SimulatedUsbl(XElement element) : this()
        {
            FromXElement(element);
            try
            {
                hydrophoneObserver.FromXElement(element.Element("HydrophoneDataSource"));
            }
            catch
            {
            }
            // Assigning through the property raises a config-changed notification when the parsed
            // value differs from the default.
            Offsets = new Engineering3D(element.Element("Offsets"));
            var teElements = element.Element("TargetSimulations").Elements("TargetSimulation");
            foreach (var teElement in teElements)
            {
                try
                {
                    var item = new UsblTargetSimulation(teElement);
                    // Subscribing here makes edits inside a loaded target propagate as changes to
                    // this sensor, just as AddTargetSimulation does.
                    item.ConfigChanged += (o, e) => NotifyConfigChanged();
                    targetSimulations.Add(item);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Element names written here match the names the XML constructor reads, so a saved sensor
        /// reloads with the same offsets, hydrophone source and targets.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(Offsets.ToXElement("Offsets"));
            if (hydrophoneObserver != null)
            {
                xElement.Add(hydrophoneObserver.ToXElement("HydrophoneDataSource"));
            }

            var teElements = new XElement("TargetSimulations");
            foreach (var item in targetSimulations)
            {
                teElements.Add(item.ToXElement("TargetSimulation"));
            }
            xElement.Add(teElements);
            return xElement;
        }

        public BodyStateDataSource HydrophoneDataSource
        {
            get
            {
                if (hydrophoneObserver == null)
                {
                    return null;
                }
                else
                {
                    return hydrophoneObserver.DataSource;
                }
            }
            internal set
            {
                hydrophoneObserver.DataSource = value;
                NotifyConfigChanged();
            }
        }

        /// <summary>
        /// This returns the live list, so adding through it skips the ConfigChanged subscription
        /// and notification that AddTargetSimulation performs.
        /// </summary>
        public IList<UsblTargetSimulation> TargetSimulations
        {
            get
            {
                return targetSimulations;
            }
        }

        public Engineering3D Offsets
        {
            get { return offsets; }
            set
            {
                // Assigning an equal value does not raise a notification.
                if (value != offsets)
                {
                    offsets = value;
                    NotifyConfigChanged();
                }
            }
        }
        public void AddTargetSimulation(UsblTargetSimulation item)
        {
            item.ConfigChanged += (o, e) => NotifyConfigChanged();
            targetSimulations.Add(item);
            NotifyConfigChanged();
        }

        public void RemoveTargetSimulation(UsblTargetSimulation item)
        {
            // A notification is raised even when the item was not in the list.
            targetSimulations.Remove(item);
            NotifyConfigChanged();
        }

        public override void OnLoaded()
        {
            if (hydrophoneObserver != null)
            {
                hydrophoneObserver.Load();
            }
        }

        public override void Unload()
        {
            if (hydrophoneObserver != null)
            {
                hydrophoneObserver.Unload();
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            foreach (var simulation in targetSimulations)
            {
                if (simulation.UsblTargetSimulationType == UsblTargetSimulationTypes.Transponder)
                {
                    // The target is advanced before its position is read, so the measurement uses
                    // this step's target location.
                    simulation.PositionSimulation.DoSimulation(elapsed);
                    // The observation is stamped with this latency-shifted time, and the
                    // hydrophone state is interpolated at the same instant so that both ends of
                    // the measurement agree in time.
                    var time = TimeController.SystemNow - simulation.Latency;
                    var target = simulation.PositionSimulation.CurrentGeographic2D;

                    var latlonTuple = hydrophoneGeographic2Ds.GetInterpolated(time, o => o.Latitude.DecimalDegrees, false, o => o.Longitude.DecimalDegrees, true);
                    var lat = latlonTuple.Item1;
                    var lon = latlonTuple.Item2;
                    var geoEle = hydrophoneElevations.GetInterpolated(time, o => o.Elevation.Metres, false);
                    var geoHead = hydrophoneHeadings.GetInterpolated(time, o => o.Heading.DecimalDegrees, true);
                    if (!lat.IsValid() || !lon.IsValid() || !geoEle.IsValid() || !geoHead.IsValid())
                    {
                        // If any hydrophone value cannot be interpolated at the latency-shifted
                        // time, only this beacon is skipped until the next interval.
                        continue;
                    }
                    var current = new Geographic2D(lat, lon);

                    // Apply offset in X/Y
                    if (Offsets.Y.IsGreaterThan(Length.Empty))
                    {
                        // Y moves the hydrophone along the interpolated heading. A negative Y
                        // moves it by the absolute distance toward the reverse heading; for
                        // example, heading 30° with Y = -2 m gives 2 m at 210°.
                        current = Geodesy.Instance.Working.Direct(current, Offsets.Y, Angle.FromDegrees(geoHead));
                    }
                    else if (Offsets.Y.IsLessThan(Length.Empty))
                    {
                        current = Geodesy.Instance.Working.Direct(current, Offsets.Y.Inverse(), Angle.FromDegrees(geoHead).AddDegrees(180));
                    }

                    if (Offsets.X.IsGreaterThan(Length.Empty))
                    {
                        // X moves the hydrophone perpendicular to the heading, at heading+90° when
                        // positive and heading+270° when negative; for example, heading 30° with X
                        // = 1.5 m gives 1.5 m at 120°.
                        current = Geodesy.Instance.Working.Direct(current, Offsets.X, Angle.FromDegrees(geoHead).AddDegrees(90));
                    }
                    else if (Offsets.X.IsLessThan(Length.Empty))
                    {
                        current = Geodesy.Instance.Working.Direct(current, Offsets.X.Inverse(), Angle.FromDegrees(geoHead).AddDegrees(270));
                    }

                    var eastOffset = Length.Empty;
                    var northOffset = Length.Empty;

                    // Z is added directly and is not rotated. For example, a hydrophone elevation
                    // of 0 m, Z = -3 m and a target elevation of -50 m give zOffset = 0 - 3 + 50 =
                    // 47 m.
                    var zOffset = Length.FromMetres(geoEle) + Offsets.Z - simulation.PositionSimulation.CurrentElevation;
                    if (simulation.Reference == UsblReference.Hydrophone)
                    {
                        Length distance;
                        Angle angle;
                        // In hydrophone reference, the geodesic azimuth is made relative to
                        // heading, so the two components lie across and along the heading. For
                        // example, 100 m at azimuth 90° with heading 30° gives a bearing of 60°,
                        // east 86.6 m and north 50 m.
                        Geodesy.Instance.Working.Inverse(current, target, out distance, out angle);
                        if (!distance.IsValid || !angle.IsValid)
                        {
                            // If the inverse solution is invalid, this target is skipped for this
                            // interval.
                            continue;
                        }
                        var bearing = (angle - Angle.FromDegrees(geoHead)).NormalizePositive();
                        var bearingRadians = bearing.Radians;
                        eastOffset = distance * Math.Sin(bearingRadians);
                        northOffset = distance * Math.Cos(bearingRadians);
                    }
                    else
                    {
                        // Any other reference uses plain grid differences in projected
                        // coordinates, independent of heading.
                        var t = target.ToProjected2D();
                        var o = current.ToProjected2D();
                        northOffset = t.Northing - o.Northing;
                        eastOffset = t.Easting - o.Easting;
                    }

                    // The geometry is computed even without an assigned beacon sensor, but nothing
                    // is published in that case.
                    if (simulation.Beacon != null && simulation.Beacon.UsblSensor != null)
                    {
                        var observation = new UsblObservation(time, simulation.Beacon.UsblSensor.Code, eastOffset, northOffset, zOffset, simulation.PositionSimulation.StdDev) { UsblReference = simulation.Reference };
                        usblObsDataSource.Publish(observation);
                    }

                }
                else if (simulation.UsblTargetSimulationType == UsblTargetSimulationTypes.Relative)
                {
                    if (simulation.Beacon != null && simulation.Beacon.UsblSensor != null)
                    {
                        // Each axis draws its own standard normal sample scaled by the deviation.
                        // For example, Offsets.X = 1 m, X = 10 m, deviation 0.5 and a draw of -1.2
                        // give east = 1 + 10 - 0.6 = 10.4 m.
                        var east = Offsets.X + (simulation.UsblRelativeXYZ.X + simulation.UsblRelativeStdDeviation * gaussianRandom.NextGaussian(0, 1));
                        var north = Offsets.Y + (simulation.UsblRelativeXYZ.Y + simulation.UsblRelativeStdDeviation * gaussianRandom.NextGaussian(0, 1));
                        var depth = Offsets.Z + (simulation.UsblRelativeXYZ.Z + simulation.UsblRelativeStdDeviation * gaussianRandom.NextGaussian(0, 1));
                        // The timestamp is shifted by the latency, but the values themselves come
                        // from the fixed offset and carry no lag.
                        var observation = new UsblObservation(TimeController.SystemNow - simulation.Latency, simulation.Beacon.UsblSensor.Code, east, north, depth, simulation.UsblRelativeStdDeviation) { UsblReference = simulation.Reference };
                        usblObsDataSource.Publish(observation);
                    }
                }
            }
        }
    }
}
