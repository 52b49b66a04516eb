using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Force = ElleVo.Common.Units.Force;

namespace ElleVo.IO.ImcaTelemetry.Models
{
    /// <summary>
    /// Report Transmission Configuration.
    /// </summary>
    class TransmitReportConfig : IEquatable<TransmitReportConfig>
    {
        /// <summary>
        /// Gets the range of allowable output intervals.
        /// </summary>
        public static readonly TimeSpan MinOutputInterval = TimeSpan.FromSeconds(0.1);
        /// <summary>
        /// The allowed output interval runs from 0.1 seconds to one day.
        /// </summary>
        public static readonly TimeSpan MaxOutputInterval = TimeSpan.FromDays(1.0);

        /// <summary>
        /// Gets a set of all available body data sources.
        /// </summary>
        public static IEnumerable<BodyStateDataSource> AvailableBodyDataSources =>
            RealTimeObservationService.Instance.AllBodyStateDataSources();

        /// <summary>
        /// Gets a set of all available anchor spread data sources.
        /// </summary>
        public static IEnumerable<DataSource<AnchorSpreadObservation>> AvailableAnchorSpreadDataSources =>
            RealTimeObservationService.Instance.AllDataSourcesOfType<AnchorSpreadObservation>();

        /// <summary>
        /// Create an instance from an XML element.
        /// </summary>
        public static TransmitReportConfig Create(XElement element)
        {
            // The explicit Guid conversion throws if the Id element is missing or malformed. Every
            // other field falls back to a default.
            var id = (Guid)element.Element("Id");
            var result = new TransmitReportConfig(id);
            // The id is set first, then the remaining fields are overlaid on the constructor
            // defaults. Anything absent from the XML keeps its default.
            result.FromXElement(element);
            return result;
        }

        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <remarks>
        /// Initialises default configuration with GUID identifier.
        /// </remarks>
        public TransmitReportConfig() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <remarks>
        /// Initialises default configuration with specified identifier.
        /// </remarks>
        public TransmitReportConfig(Guid id)
        {
            // Initialise values
            Id = id;
            IsEnabled = true;
            // This default is five seconds, which lies inside the
            // MinOutputInterval..MaxOutputInterval range.
            OutputInterval = TimeSpan.FromSeconds(5.0);

            MaxAge = TimeSpan.FromSeconds(30.0);
            // Guid.Empty means no source has been chosen yet.
            PositionDataSourceId = Guid.Empty;
            RouteGuidanceId = Guid.Empty;
            // Depth, altitude and burial start with Length.Empty, while tension starts with
            // Force.Zero, so the two kinds of default differ.
            BathyDepthConfig = new ObservationDataProviderExConfig<ElevationObservation, Length>(e => (Length?)e) { ConstantValue = Length.Empty, CMinusO = Length.Empty };
            BathyAltitudeConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(e => (Length?)e) { ConstantValue = Length.Empty, CMinusO = Length.Empty };
            BurialConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(e => (Length?)e) { ConstantValue = Length.Empty, CMinusO = Length.Empty };
            TensionConfig = new ObservationDataProviderExConfig<ForceObservation, Force>(e => (Force?)e) { ConstantValue = Force.Zero, CMinusO = Force.Zero };
            ActiveAnchorSpreadDataSourceId = Guid.Empty;
            ProposedAnchorSpreadDataSourceId = Guid.Empty;
        }

        /// <summary>
        /// Initialises a new instance of the class.
        /// </summary>
        /// <remarks>
        /// Clones the other instance.
        /// </remarks>
        public TransmitReportConfig(TransmitReportConfig other)
        {
            // Clone properties
            Id = other.Id;
            IsEnabled = other.IsEnabled;
            OutputInterval = other.OutputInterval;
            Descriptor = other.Descriptor;
            MaxAge = other.MaxAge;
            PositionDataSourceId = other.PositionDataSourceId;
            RouteGuidanceId = other.RouteGuidanceId;
            // The provider configs are copied into new instances so that editing the clone cannot
            // change the original.
            BathyDepthConfig = new ObservationDataProviderExConfig<ElevationObservation, Length>(other.BathyDepthConfig);
            BathyAltitudeConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.BathyAltitudeConfig);
            BurialConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.BurialConfig);
            TensionConfig = new ObservationDataProviderExConfig<ForceObservation, Force>(other.TensionConfig);
            ActiveAnchorSpreadDataSourceId = other.ActiveAnchorSpreadDataSourceId;
            ProposedAnchorSpreadDataSourceId = other.ProposedAnchorSpreadDataSourceId;
        }

        /// <summary>
        /// The identity is preserved through cloning, XML round trips and equality.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Get or set a boolean value indicating whether the report has been enabled.
        /// </summary>
        /// <remarks>
        /// This property defaults to true.
        /// </remarks>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Get or set the telemetry report interval..
        /// </summary>
        /// <remarks>
        /// This property defaults to Five seconds.
        /// The property value must be in range MinOutputInterval...MaxOutputInterval
        /// </remarks>
        public TimeSpan OutputInterval { get; set; }

        /// <summary>
        /// Get or set a value indicating the telemetry report descriptor (identifier).
        /// </summary>
        /// <remarks>
        /// This property must never be NULL.
        /// </remarks>
        public string Descriptor { get; set; }

        /// <summary>
        /// Get or set the maximum age before telem data is determined to be stale.
        /// </summary>
        /// <remarks>
        /// This property defaults to 30 seconds.
        /// </remarks>
        public TimeSpan MaxAge { get; set; }

        /// <summary>
        /// Get or set the unique identifier for the position data source.
        /// </summary>
        public Guid PositionDataSourceId { get; set; }

        /// <summary>
        /// Get or set the unique identifier of the route calculation for stationing.
        /// </summary>
        public Guid RouteGuidanceId { get; set; }

        /// <summary>
        /// Get or set bathymetry depth configuration.
        /// </summary>
        public ObservationDataProviderExConfig<ElevationObservation, Length> BathyDepthConfig { get; set; }

        /// <summary>
        /// Get or set bathymetry altitude configuration.
        /// </summary>
        public ObservationDataProviderExConfig<DistanceObservation, Length> BathyAltitudeConfig { get; set; }

        /// <summary>
        /// Get or set burial configuration.
        /// </summary>
        public ObservationDataProviderExConfig<DistanceObservation, Length> BurialConfig { get; set; }

        /// <summary>
        /// Get or set towline tension configuration.
        /// </summary>
        public ObservationDataProviderExConfig<ForceObservation, Force> TensionConfig { get; set; }

        /// <summary>
        /// Get or set the unique identifier for the anchor spread data source.
        /// </summary>
        public Guid ActiveAnchorSpreadDataSourceId { get; set; }

        /// <summary>
        /// Get or set the unique identifier of the proposed anchor spread data source.
        /// </summary>
        public Guid ProposedAnchorSpreadDataSourceId { get; set; }

        /// <summary>
        /// Create an XML element from this instance's configuration data.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // The XML element for the active spread is named "AnchorSpreadDataSourceId", not after
            // the property. FromXElement reads the same name, so both methods must be renamed
            // together if it ever changes.
            return new XElement(name,
                new XElement(@"Id", Id),
                new XElement(@"Descriptor", Descriptor),
                new XElement(@"IsEnabled", IsEnabled),
                new XElement(@"OutputInterval", OutputInterval),
                new XElement(@"MaxAge", MaxAge),
                new XElement(@"PositionDataSourceId", PositionDataSourceId),
                new XElement(@"RouteGuidanceId", RouteGuidanceId),
                BathyDepthConfig.ToXElement(@"BathyDepthConfig"),
                BathyAltitudeConfig.ToXElement(@"BathyAltitudeConfig"),
                BurialConfig.ToXElement(@"BurialConfig"),
                TensionConfig.ToXElement(@"TensionConfig"),
                new XElement("AnchorSpreadDataSourceId", ActiveAnchorSpreadDataSourceId),
                new XElement("ProposedAnchorSpreadDataSourceId", ProposedAnchorSpreadDataSourceId));
        }

        /// <summary>
        /// Initialise this instance from an XML element.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A null element leaves every current value unchanged.
            if (element == null)
            {
                return;
            }

            // Each element is optional. A missing one keeps the current value, so a partial XML
            // only overrides what it contains.
            Descriptor = (string)element.Element(@"Descriptor") ?? Descriptor;
            IsEnabled = (bool?)element.Element(@"IsEnabled") ?? IsEnabled;
            OutputInterval = (TimeSpan?)element.Element(@"OutputInterval") ?? OutputInterval;
            MaxAge = (TimeSpan?)element.Element(@"MaxAge") ?? MaxAge;
            PositionDataSourceId = (Guid?)element.Element(@"PositionDataSourceId") ?? PositionDataSourceId;
            RouteGuidanceId = (Guid?)element.Element(@"RouteGuidanceId") ?? RouteGuidanceId;
            // The nested configs update themselves in place, so they must already exist, as every
            // constructor ensures.
            BathyDepthConfig.FromXElement(element.Element(@"BathyDepthConfig"));
            BathyAltitudeConfig.FromXElement(element.Element(@"BathyAltitudeConfig"));
            BurialConfig.FromXElement(element.Element(@"BurialConfig"));
            TensionConfig.FromXElement(element.Element(@"TensionConfig"));
            ActiveAnchorSpreadDataSourceId = (Guid?)element.Element("AnchorSpreadDataSourceId") ?? ActiveAnchorSpreadDataSourceId;
            ProposedAnchorSpreadDataSourceId = (Guid?)element.Element("ProposedAnchorSpreadDataSourceId") ?? ProposedAnchorSpreadDataSourceId;
        }

        /// <summary>
        /// Return true if the other value is equal to this one.
        /// </summary>
        public bool Equals(TransmitReportConfig other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Every persisted field takes part in equality, including Id, so two configs with
            // identical settings but different ids are not equal.
            return Id == other.Id &&
                   string.Equals(Descriptor, other.Descriptor) &&
                   IsEnabled == other.IsEnabled &&
                   OutputInterval == other.OutputInterval &&
                   MaxAge == other.MaxAge &&
                   PositionDataSourceId == other.PositionDataSourceId &&
                   RouteGuidanceId == other.RouteGuidanceId &&
                   BathyDepthConfig.Equals(other.BathyDepthConfig) &&
                   BathyAltitudeConfig.Equals(other.BathyAltitudeConfig) &&
                   BurialConfig.Equals(other.BurialConfig) &&
                   TensionConfig.Equals(other.TensionConfig) &&
                   ActiveAnchorSpreadDataSourceId.Equals(other.ActiveAnchorSpreadDataSourceId) &&
                   ProposedAnchorSpreadDataSourceId.Equals(other.ProposedAnchorSpreadDataSourceId);
        }
    }
}
