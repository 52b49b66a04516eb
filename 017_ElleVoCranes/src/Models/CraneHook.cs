/*
 * Tracks one crane hook as a point. Its Id, name and description come from construction or XML,
 * and its live position arrives through UpdatePosition. A data-source tree with geographic,
 * elevation and radius children receives valid readings, and a GuidancePoint receives position and
 * elevation after each accepted sample. Projected2D is computed lazily from the current position.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Cranes.Models
{
    internal class CraneHook : IUniqueName
    {
        private static string DefaultCraneHookName = "Crane Hook";
        private Geographic2D geographic2D;
        private DataSource dataSource;
        private Geographic2DDataSource geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private DataSource<DistanceObservation> radiusDataSource;
        private GuidancePoint guidancePoint;

        public CraneHook(Guid id)
        {
            Id = id;
            Name = DefaultCraneHookName;
            Description = string.Empty;
            guidancePoint = new GuidancePoint(this);

            // The data sources are created before the property defaults below, and the
            // Geographic2D setter also creates the lazy projection holder, so that holder exists
            // before any sample arrives.
            dataSource = DataSourceFactory.Create(this);
            geographic2DDataSource = Geographic2DDataSource.Create(Id, "Geographic2D", () => Geodesy.Instance.Working);
            dataSource.AddChild(geographic2DDataSource);
            elevationDataSource = dataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            radiusDataSource = dataSource.AddChild<DistanceObservation>("Radius", "Radius");

            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;
            // Payout and Tension start at zero rather than Invalid, unlike the position fields.
            Payout = Length.FromDistance(0);
            Tension = Force.Zero;
        }

        /// <summary>
        /// Chains to the Id constructor so the data sources and guidance point exist before the
        /// name is applied; the Guid cast throws if the Id attribute is missing or malformed.
        /// </summary>
        public CraneHook(XElement xElement)
            : this((Guid)xElement.Attribute("Id"))
        {
            Name = xElement.GetElementValue("Name", DefaultCraneHookName);
            Description = xElement.GetElementValue("Description", string.Empty);
        }

        public Guid Id { get; protected set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            protected set
            {
                geographic2D = value;
                LazyProjected2D = new Lazy<Projected2D>(() => Geographic2D.ToProjected2D());
            }
        }

        private Lazy<Projected2D> LazyProjected2D { get; set; }

        public Projected2D Projected2D
        {
            get { return LazyProjected2D.Value; }
        }

        public Length Elevation { get; set; }

        public Length Radius { get; set; }

        public DataSource DataSource
        {
            get { return dataSource; }
        }

        public GuidancePoint GuidancePoint
        {
            get { return guidancePoint; }
        }

        public Length Payout { get; set; }

        public Force Tension { get; set; }

        /// <summary>
        /// A sample without a valid payout, position and elevation is dropped whole, leaving every
        /// property unchanged. Tension and Radius are not checked, so once a sample is accepted, an
        /// invalid value in either replaces the previous one.
        /// </summary>
        public void UpdatePosition(TimeSpan systemTime, CraneHookData data)
        {
            if (data.Payout.IsInvalid || data.Geographic2D.IsInvalid || data.Elevation.IsInvalid)
            {
                return;
            }

            Payout = data.Payout;
            Tension = data.Tension;
            Geographic2D = data.Geographic2D;
            // The stored elevation is the sample's elevation lowered by the payout; for example,
            // 45 m with 12 m of payout gives 33 m.
            Elevation = data.Elevation - Payout;
            Radius = data.Radius;

            if (Geographic2D.IsValid)
            {
                geographic2DDataSource.Publish(new Geographic2DObservation(systemTime, Geographic2D));
            }

            if (Elevation.IsValid)
            {
                elevationDataSource.Publish(new ElevationObservation(systemTime, Elevation));
            }

            if (Radius.IsValid)
            {
                radiusDataSource.Publish(new DistanceObservation(systemTime, Radius));
            }

            guidancePoint.Geographic2D = Geographic2D;
            guidancePoint.Elevation = Elevation;
            guidancePoint.NotifyUpdated();
        }


    }
}
