/*
 * Simulates a total station that reports fixed and dynamic targets once per second. Target holds
 * the persisted spherical values of a fixed target and round-trips through XML. TargetConfig is an
 * editable copy that keeps spherical and Cartesian views in step by handing a conversion to the
 * WPF dispatcher whenever one side changes. UpdateTargets merges edited configs back into the
 * station's lists by Id, and DoSimulation publishes one TotalStationObservation per target on each
 * tick. Dynamic targets are built from XML but loaded only in OnLoaded, and they are disposed when
 * removed or when the station is disposed.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Equality against both TargetConfig and Target compares only Id, Code and the three spherical
    /// values, so a config can be checked for edits against the target it was copied from.
    /// </summary>
    public class TargetConfig : BindableObject, IEquatable<TargetConfig>, IEquatable<Target>
    {
        /// <summary>
        /// UpdateCartesian and UpdateSpherical write these backing fields directly. That way a
        /// conversion does not go back through the setters and queue the opposite conversion.
        /// </summary>
        private Angle horizontalAngle;
        private Angle verticalAngle;
        private Length slopeDistance;
        private Length x;
        private Length y;
        private Length z;

        public TargetConfig(Guid id)
        {
            Id = id;
            Code = string.Empty;
            HorizontalAngle = Angle.Empty;
            VerticalAngle = Angle.Empty;
            SlopeDistance = Length.Empty;
        }

        /// <summary>
        /// Each assignment goes through a setter, so copying a target hands UpdateCartesian to the
        /// dispatcher, which then fills in X, Y and Z.
        /// </summary>
        public TargetConfig(Target other)
        {
            Id = other.Id;
            Code = other.Code;
            HorizontalAngle = other.HorizontalAngle;
            VerticalAngle = other.VerticalAngle;
            SlopeDistance = other.SlopeDistance;
        }

        public Guid Id { get; private set; }
        public string Code { get; set; }
        public Angle HorizontalAngle
        {
            get
            {
                return horizontalAngle;
            }
            set
            {
                // An unchanged value returns early and triggers no conversion.
                if (horizontalAngle == value)
                {
                    return;
                }

                horizontalAngle = value;
                // The conversion is handed to Application.Current's dispatcher through
                // InvokeWithoutBlocking, so these setters need a running WPF application.
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateCartesian);
            }
        }

        public Angle VerticalAngle
        {
            get
            {
                return verticalAngle;
            }
            set
            {
                if (verticalAngle == value)
                {
                    return;
                }

                verticalAngle = value;
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateCartesian);
            }
        }

        public Length SlopeDistance
        {
            get
            {
                return slopeDistance;
            }
            set
            {
                if (slopeDistance == value)
                {
                    return;
                }

                slopeDistance = value;
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateCartesian);
            }
        }

        public Length X
        {
            get
            {
                return x;
            }
            set
            {
                if (x == value)
                {
                    return;
                }

                x = value;
                // Any Cartesian edit recomputes all three spherical values from the current X, Y
                // and Z.
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateSpherical);
            }
        }
        public Length Y
        {
            get
            {
                return y;
            }
            set
            {
                if (y == value)
                {
                    return;
                }

                y = value;
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateSpherical);
            }
        }
        public Length Z
        {
            get
            {
                return z;
            }
            set
            {
                if (z == value)
                {
                    return;
                }

                z = value;
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(UpdateSpherical);
            }
        }

        /// <summary>
        /// Example: horizontal angle 90°, vertical angle 90° and slope distance 10 m give X = 10 m,
        /// Y ≈ 0 and Z ≈ 0. The change notices for X, Y and Z are raised directly, which bypasses
        /// the setters and their UpdateSpherical call.
        /// </summary>
        public void UpdateCartesian()
        {
            try
            {
                var cartesian = CartesianCoordinate.FromSpherical(new SphericalCoordinate(HorizontalAngle, verticalAngle, slopeDistance));
                x = cartesian.X;
                y = cartesian.Y;
                z = cartesian.Z;
                NotifyOfPropertyChange("X");
                NotifyOfPropertyChange("Y");
                NotifyOfPropertyChange("Z");
            }
            catch (Exception)
            {
                // A conversion failure marks all three Cartesian values invalid, so no mix of old
                // and new values is left.
                x = y = z = Length.Invalid;
                NotifyOfPropertyChange("X");
                NotifyOfPropertyChange("Y");
                NotifyOfPropertyChange("Z");
            }
        }

        /// <summary>
        /// The reverse of UpdateCartesian: X = 0, Y = 10 m and Z = 0 give horizontal angle 0°,
        /// vertical angle 90° and slope distance 10 m. On failure all three become invalid.
        /// </summary>
        public void UpdateSpherical()
        {
            try
            {
                var spherical = SphericalCoordinate.FromCartesian(new CartesianCoordinate(X, Y, Z));
                horizontalAngle = spherical.Azimuth;
                verticalAngle = spherical.Zenith;
                slopeDistance = spherical.Radius;
                NotifyOfPropertyChange("HorizontalAngle");
                NotifyOfPropertyChange("VerticalAngle");
                NotifyOfPropertyChange("SlopeDistance");
            }
            catch (Exception)
            {
                horizontalAngle = verticalAngle = Angle.Invalid;
                slopeDistance = Length.Invalid;
                NotifyOfPropertyChange("HorizontalAngle");
                NotifyOfPropertyChange("VerticalAngle");
                NotifyOfPropertyChange("SlopeDistance");
            }
        }

        public bool Equals(TargetConfig other)
        {
            return Id == other.Id &&
                   Code == other.Code &&
                   HorizontalAngle == other.HorizontalAngle &&
                   VerticalAngle == other.VerticalAngle &&
                   SlopeDistance == other.SlopeDistance;
        }

        public bool Equals(Target other)
        {
            return Id == other.Id &&
                   Code == other.Code &&
                   HorizontalAngle == other.HorizontalAngle &&
                   VerticalAngle == other.VerticalAngle &&
                   SlopeDistance == other.SlopeDistance;
        }
    }

    /// <summary>
    /// Unlike TargetConfig, every setter raises its change notice even when the value is the same,
    /// and no Cartesian values are kept.
    /// </summary>
    public class Target : BindableObject, IUniqueName
    {
        private string code;
        private Angle horizontalAngle;
        private Angle verticalAngle;
        private Length slopeDistance;

        /// <summary>
        /// The defaults place a new target 10 m along the Y axis on the horizontal plane. Under
        /// CartesianCoordinate.FromSpherical, azimuth 0° and vertical angle 90° give X = 0, Y = 10
        /// m and Z ≈ 0.
        /// </summary>
        public Target(Guid id)
        {
            Id = id;
            Code = string.Empty;
            HorizontalAngle = Angle.FromDegrees(0);
            VerticalAngle = Angle.FromDegrees(90);
            SlopeDistance = Length.FromMetres(10);
        }

        public Target(TargetConfig other)
        {
            Id = other.Id;
            Code = other.Code;
            HorizontalAngle = other.HorizontalAngle;
            VerticalAngle = other.VerticalAngle;
            SlopeDistance = other.SlopeDistance;
        }

        /// <summary>
        /// Id is required: casting a missing Id attribute to Guid throws, and
        /// SimulatedTotalStation's XML constructor catches that and skips the target. Any other
        /// missing child keeps the default set by the chained constructor.
        /// </summary>
        public Target(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Code = (string)element.Element("Code") ?? Code;
            HorizontalAngle = (Angle?)element.Element("HorizontalAngle") ?? HorizontalAngle;
            VerticalAngle = (Angle?)element.Element("VerticalAngle") ?? VerticalAngle;
            SlopeDistance = (Length?)element.Element("SlopeDistance") ?? SlopeDistance;
        }

        /// <summary>
        /// Copies everything except Id, which stays fixed as the join key for UpdateTargets.
        /// </summary>
        public void ApplyConfig(TargetConfig other)
        {
            Code = other.Code;
            HorizontalAngle = other.HorizontalAngle;
            VerticalAngle = other.VerticalAngle;
            SlopeDistance = other.SlopeDistance;
        }

        /// <summary>
        /// Writes the same attribute and element names that the XML constructor reads.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Code", Code),
                HorizontalAngle.ToXElement("HorizontalAngle"),
                VerticalAngle.ToXElement("VerticalAngle"),
                SlopeDistance.ToXElement("SlopeDistance"));

        }

        public Guid Id { get; private set; }
        /// <summary>
        /// Name returns Code to satisfy IUniqueName. Description is always empty.
        /// </summary>
        public string Name
        {
            get
            {
                return Code;
            }
        }
        public string Description
        {
            get
            {
                return string.Empty;
            }
        }

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
                RaisePropertyChanged("Code");
            }
        }
        public Angle HorizontalAngle
        {
            get
            {
                return horizontalAngle;
            }
            set
            {
                horizontalAngle = value;
                RaisePropertyChanged("HorizontalAngle");
            }
        }
        public Angle VerticalAngle
        {
            get
            {
                return verticalAngle;
            }
            set
            {
                verticalAngle = value;
                RaisePropertyChanged("VerticalAngle");
            }
        }
        public Length SlopeDistance
        {
            get
            {
                return slopeDistance;
            }
            set
            {
                slopeDistance = value;
                RaisePropertyChanged("SlopeDistance");
            }
        }
    }

    public class SimulatedTotalStation : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated Total Station";
        public const string DefaultTypeName = "Total Station";

        /// <summary>
        /// Both lists are exposed directly through the properties below, so callers can change them
        /// outside UpdateTargets.
        /// </summary>
        private readonly List<Target> targets = new List<Target>();
        private readonly List<DynamicTarget> dynamicTargets = new List<DynamicTarget>();

        public List<Target> Targets
        {
            get
            {
                return targets;
            }
        }

        public List<DynamicTarget> DynamicTargets
        {
            get
            {
                return dynamicTargets;
            }
        }
        /// <summary>
        /// Ticks once per second. The data source is typed so that DoSimulation can publish
        /// TotalStationObservation values.
        /// </summary>
        public SimulatedTotalStation()
        {
            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = Guid.NewGuid();
            DataSource = new DataSource<TotalStationObservation>(this);
            Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Targets whose XML throws during construction are skipped silently, so one bad entry does
        /// not drop the rest. Dynamic targets are only constructed here; their Load runs later, in
        /// OnLoaded.
        /// </summary>
        public SimulatedTotalStation(XElement element)
               : this()
        {
            FromXElement(element);
            // Replaces the data source from the parameterless constructor once the base XML has
            // been applied.
            DataSource = new DataSource<TotalStationObservation>(this);

            var targetsElement = element.Element("Targets");
            if (targetsElement != null)
            {
                foreach (var targetElement in targetsElement.Elements("Target"))
                {
                    try
                    {
                        targets.Add(new Target(targetElement));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            var dynamicTargetsElement = element.Element("DynamicTargets");
            if (dynamicTargetsElement != null)
            {
                foreach (var targetElement in dynamicTargetsElement.Elements("DynamicTarget"))
                {
                    try
                    {
                        dynamicTargets.Add(new DynamicTarget(targetElement));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Empty lists write no Targets or DynamicTargets element. The XML constructor treats a
        /// missing element as an empty list, so the round trip holds.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            if (targets.Any())
            {
                var targetsElement = new XElement("Targets");
                foreach (var target in targets)
                {
                    targetsElement.Add(target.ToXElement("Target"));
                }
                element.Add(targetsElement);
            }

            if (dynamicTargets.Any())
            {
                var dynamicTargetsElement = new XElement("DynamicTargets");
                foreach (var dynamicTarget in dynamicTargets)
                {
                    dynamicTargetsElement.Add(dynamicTarget.ToXElement("DynamicTarget"));
                }
                element.Add(dynamicTargetsElement);
            }

            return element;
        }

        public string GetDefaultName()
        {
            return DefaultName;
        }

        /// <summary>
        /// Dynamic targets are loaded only after the whole settings object exists. A failure in one
        /// target does not stop the loading of the others.
        /// </summary>
        public override void OnLoaded()
        {
            foreach (var dynamicTarget in dynamicTargets)
            {
                try
                {
                    dynamicTarget.Load();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Nothing to release here; Dispose releases the dynamic targets.
        /// </summary>
        public override void Unload()
        {
        }

        /// <summary>
        /// Merges edited configs by Id. With current targets A and B and configs B and C, B is
        /// updated in place, A is removed and C is added as a new Target. ToList materializes the
        /// join first, because the loop adds to and removes from the list being joined.
        /// </summary>
        public void UpdateTargets(IList<TargetConfig> items)
        {
            var outerJoin = Targets
                .FullOuterJoin(items, (i, o) => (i.Id == o.Id))
                .ToList();
            foreach (var join in outerJoin)
            {
                if (join.Item1 == null)
                {
                    targets.Add(new Target(join.Item2));
                }
                else if (join.Item2 == null)
                {
                    targets.Remove(join.Item1);
                }
                else
                {
                    join.Item1.ApplyConfig(join.Item2);
                }
            }
        }

        /// <summary>
        /// The same merge for dynamic targets, except that a removed target is also disposed after
        /// it leaves the list.
        /// </summary>
        public void UpdateTargets(IList<DynamicTargetConfig> items)
        {
            var outerJoin = DynamicTargets
                .FullOuterJoin(items, (i, o) => (i.Id == o.Id))
                .ToList();
            foreach (var join in outerJoin)
            {
                if (join.Item1 == null)
                {
                    dynamicTargets.Add(new DynamicTarget(join.Item2));
                }
                else if (join.Item2 == null)
                {
                    dynamicTargets.Remove(join.Item1);
                    join.Item1.Dispose();
                }
                else
                {
                    join.Item1.ApplyConfig(join.Item2);
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            // Publishes nothing unless DataSource is the typed TotalStationObservation source set
            // by the constructors.
            if (!(DataSource is DataSource<TotalStationObservation> dataSource))
            {
                return;
            }

            foreach (var target in targets)
            {
                // Each fixed target gives one observation per tick, stamped with its own
                // TimeController.SystemNow reading. Only the code, slope distance and the two
                // angles carry target data; the other slots get Length.Empty or Angle.Empty.
                var observation = new TotalStationObservation(TimeController.SystemNow, target.Code, target.SlopeDistance, Length.Empty, target.VerticalAngle, Angle.Empty, target.HorizontalAngle, Angle.Empty);
                dataSource.Publish(observation);
            }

            foreach (var target in dynamicTargets)
            {
                // Dynamic targets publish their current Value properties in the same layout, after
                // all fixed targets.
                var observation = new TotalStationObservation(TimeController.SystemNow, target.Code, target.SlopeDistanceValue, Length.Empty, target.VerticalAngleValue, Angle.Empty, target.HorizontalAngleValue, Angle.Empty);
                dataSource.Publish(observation);
            }
        }

        /// <summary>
        /// Disposes each dynamic target, but the lists themselves are not cleared.
        /// </summary>
        public override void Dispose()
        {
            foreach (var target in dynamicTargets)
            {
                target.Dispose();
            }
        }
    }
}
