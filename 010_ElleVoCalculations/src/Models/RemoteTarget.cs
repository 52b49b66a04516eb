/*
 * A target whose position comes from outside. Three Publish overloads push 2D position, elevation
 * and body lever-arm observations into child data sources under the target's DataSource.
 * UpdateGuidancePoint feeds position into the GuidancePoint it owns. Its XML form adds a Type
 * attribute holding the runtime class name.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public class RemoteTarget : Target, IEquatable<RemoteTarget>
    {
        private readonly DataSource<Geographic2DObservation> geographic2DataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<LeverArmObservation> leverArmDataSource;

        public RemoteTarget(Guid id) : base(id)
        {
            // Replaces the base default name "Target" with "Remote target".
            Name = "Remote target";
            Description = string.Empty;
            Code = string.Empty;
            geographic2DataSource = DataSource.AddChild<Geographic2DObservation>(nameof(Geographic2DObservation), "Geographic2D");
            elevationDataSource = DataSource.AddChild<ElevationObservation>(nameof(ElevationObservation), "Elevation");
            leverArmDataSource = DataSource.AddChild<LeverArmObservation>(nameof(LeverArmObservation), "Lever arm (body)");

            GuidancePoint = new GuidancePoint(this);
        }

        public RemoteTarget(TargetConfig config) : this(config.Id)
        {
            // Config fields are copied over the defaults set by the id constructor.
            ApplyConfig(config);
        }

        /// <summary>
        /// This path skips the id constructor, so it creates the child data sources and
        /// GuidancePoint itself when loading from XML.
        /// </summary>
        public RemoteTarget(XElement element) : base(element)
        {
            geographic2DataSource = DataSource.AddChild<Geographic2DObservation>(nameof(Geographic2DObservation), "Geographic2D");
            elevationDataSource = DataSource.AddChild<ElevationObservation>(nameof(ElevationObservation), "Elevation");
            leverArmDataSource = DataSource.AddChild<LeverArmObservation>(nameof(LeverArmObservation), "Lever arm (body)");

            GuidancePoint = new GuidancePoint(this);
        }

        /// <summary>
        /// Builds its own element rather than extending the base one. It writes Id, the runtime
        /// type name, Name, Description and Code.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Type", GetType().Name),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Code", Code));
        }

        public GuidancePoint GuidancePoint { get; }

        public bool Equals(RemoteTarget other)
        {
            // Compares only the fields checked by Target.Equals.
            return base.Equals(other);
        }

        public void Publish(Geographic2DObservation observation)
        {
            geographic2DataSource.Publish(observation);
        }

        public void Publish(ElevationObservation observation)
        {
            elevationDataSource.Publish(observation);
        }

        public void Publish(LeverArmObservation observation)
        {
            leverArmDataSource.Publish(observation);
        }

        /// <summary>
        /// Both values are set before a single NotifyUpdated, so listeners see position and
        /// elevation changed together.
        /// </summary>
        public void UpdateGuidancePoint(Geographic2D geographic2D, Length elevation)
        {
            GuidancePoint.Geographic2D = geographic2D;
            GuidancePoint.Elevation = elevation;
            GuidancePoint.NotifyUpdated();
        }
    }
}
