/*
 * Holds the settings of a local layback: reference guidance source and heading offset, layback
 * route and forced segment, run-in, run-out and corridor width, an optional separate guidance
 * route, touchdown monitoring, the layback value model and the route algorithm. The parameterless
 * constructor sets defaults, and the copy constructor copies each setting. AddToXElement and
 * FromXElement round-trip the settings through XML, and FromXElement also accepts a Route element
 * whose attributes yield the layback route id. ActualGuidanceRouteId and
 * ActualGuidanceForcedTrackedSegmentIdx pick the layback or guidance route according to
 * OverrideGuidanceRoute. Equals compares every setting.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.LaybackConnection.Models
{
    internal class LocalLaybackConfig : IEquatable<LocalLaybackConfig>
    {
        public LocalLaybackConfig()
        {
            // Guid.Empty ids and -1 segment indexes are also the values FromXElement falls back to
            // when those elements are missing.
            ReferenceGuidanceSourceId = Guid.Empty;
            LaybackHeadingOffset = Angle.Empty;

            LaybackRouteId = Guid.Empty;
            LaybackForcedTrackedSegmentIdx = -1;

            // These go through the clamping setters, so the defaults already lie within range.
            RunIn = Length.FromMetres(1000);
            RunOut = Length.FromMetres(1000);
            CorridorWidth = Length.FromMetres(25);

            OverrideGuidanceRoute = false;
            GuidanceRouteId = Guid.Empty;
            GuidanceForcedTrackedSegmentIdx = -1;

            MonitorTouchdown = false;
            TouchdownMonitorGuidanceSourceId = Guid.Empty;

            LaybackValueModel = new FixedLaybackValue();

            LaybackRouteAlgorithm = RouteHelpers.LaybackRouteAlgorithm.BestFit;
        }

        public LocalLaybackConfig(LocalLaybackConfig other)
        {
            ReferenceGuidanceSourceId = other.ReferenceGuidanceSourceId;
            LaybackHeadingOffset = other.LaybackHeadingOffset;

            LaybackRouteId = other.LaybackRouteId;
            LaybackForcedTrackedSegmentIdx = other.LaybackForcedTrackedSegmentIdx;

            RunIn = other.RunIn;
            RunOut = other.RunOut;
            CorridorWidth = other.CorridorWidth;

            OverrideGuidanceRoute = other.OverrideGuidanceRoute;
            GuidanceRouteId = other.GuidanceRouteId;
            GuidanceForcedTrackedSegmentIdx = other.GuidanceForcedTrackedSegmentIdx;

            MonitorTouchdown = other.MonitorTouchdown;
            TouchdownMonitorGuidanceSourceId = other.TouchdownMonitorGuidanceSourceId;

            // The value model is passed through LaybackValueModelFactory.Create instead of copying
            // the reference; Equals compares models with EqualsEx.
            LaybackValueModel = LaybackValueModelFactory.Create(other.LaybackValueModel);

            LaybackRouteAlgorithm = other.LaybackRouteAlgorithm;
        }

        public void AddToXElement(XElement element)
        {
            // ReferenceGuidanceSourceId is written under the element name ReferenceGuidanceId,
            // which is the name FromXElement reads. The value model is appended last as its own
            // element.
            element.Add(RunIn.ToXElement("RunIn"),
                        RunOut.ToXElement("RunOut"),
                        CorridorWidth.ToXElement("CorridorWidth"),
                        new XElement("ReferenceGuidanceId", ReferenceGuidanceSourceId),
                        LaybackHeadingOffset.ToXElement("LaybackHeadingOffset"),
                        new XElement("LaybackRouteId", LaybackRouteId),
                        new XElement("LaybackForcedTrackedSegmentIdx", LaybackForcedTrackedSegmentIdx),
                        new XElement("OverrideGuidanceRoute", OverrideGuidanceRoute),
                        new XElement("GuidanceRouteId", GuidanceRouteId),
                        new XElement("GuidanceForcedTrackedSegmentIdx", GuidanceForcedTrackedSegmentIdx),
                        new XElement("MonitorTouchdown", MonitorTouchdown),
                        new XElement("TouchdownMonitorGuidanceSourceId", TouchdownMonitorGuidanceSourceId),
                        new XElement("LaybackRouteAlgorithm", LaybackRouteAlgorithm));

            element.Add(LaybackValueModel.ToXElement("LaybackValueModel"));
        }

        public void FromXElement(XElement element)
        {
            // Explicit casts of a missing XElement to a nullable type give null. Some settings
            // then keep their current value (heading offset, run-in, run-out, corridor width,
            // touchdown flag, algorithm), while the others reset to Guid.Empty, -1 or false.
            ReferenceGuidanceSourceId = (Guid?)element.Element("ReferenceGuidanceId") ?? Guid.Empty;
            LaybackHeadingOffset = (Angle?)element.Element("LaybackHeadingOffset") ?? LaybackHeadingOffset;
            RunIn = (Length?)element.Element("RunIn") ?? RunIn;
            RunOut = (Length?)element.Element("RunOut") ?? RunOut;
            CorridorWidth = (Length?)element.Element("CorridorWidth") ?? CorridorWidth;

            // A Route element's Id attribute takes precedence over LaybackRouteId. If Reverse is
            // also present, the id becomes the one GuidanceRouteObject.CreateUniqueName builds
            // from the id, direction and TrackOverage, which defaults to false; without Reverse
            // the raw Id is used.
            Guid? guidanceRouteId = null;
            var routeElem = element.Element("Route");
            if (routeElem != null)
            {
                guidanceRouteId = (Guid?)routeElem.Attribute("Id");
                bool? reverse = (bool?)routeElem.Attribute("Reverse");
                bool? trackoverage = (bool?)routeElem.Attribute("TrackOverage");

                if (guidanceRouteId.HasValue && reverse.HasValue)
                    guidanceRouteId = GuidanceRouteObject.CreateUniqueName(guidanceRouteId.Value, reverse.Value, trackoverage ?? false).Id;
            }

            // Precedence: the Route id first, then the LaybackRouteId element, then Guid.Empty.
            LaybackRouteId = guidanceRouteId ?? (Guid?)element.Element("LaybackRouteId") ?? Guid.Empty;
            LaybackForcedTrackedSegmentIdx = (int?)element.Element("LaybackForcedTrackedSegmentIdx") ?? -1;

            OverrideGuidanceRoute = (bool?)element.Element("OverrideGuidanceRoute") ?? false;
            GuidanceRouteId = (Guid?)element.Element("GuidanceRouteId") ?? Guid.Empty;
            GuidanceForcedTrackedSegmentIdx = (int?)element.Element("GuidanceForcedTrackedSegmentIdx") ?? -1;

            MonitorTouchdown = (bool?)element.Element("MonitorTouchdown") ?? MonitorTouchdown;
            TouchdownMonitorGuidanceSourceId = (Guid?)element.Element("TouchdownMonitorGuidanceSourceId") ?? Guid.Empty;

            LaybackRouteAlgorithm = element.GetElementValue("LaybackRouteAlgorithm", LaybackRouteAlgorithm);

            // Any exception from the factory is caught, leaving LaybackValueModel as it was; on a
            // fresh instance that is the default FixedLaybackValue.
            try
            {
                LaybackValueModel = LaybackValueModelFactory.Create(element.Element("LaybackValueModel"));
            }
            catch (Exception)
            {
            }
        }

        public Guid ReferenceGuidanceSourceId { get; set; }

        public Angle LaybackHeadingOffset { get; set; }

        public Guid LaybackRouteId { get; set; }

        public int LaybackForcedTrackedSegmentIdx { get; set; }

        public Length RunIn
        {
            get { return runIn; }

            // Clamped between Length.Empty and 10000 m; for example, 12000 m is stored as 10000 m.
            set { runIn = value.Clamp(Length.Empty, Length.FromMetres(10000)); }
        }

        public Length RunOut
        {
            get { return runOut; }

            set { runOut = value.Clamp(Length.Empty, Length.FromMetres(10000)); }
        }

        public Length CorridorWidth
        {
            get { return corridorWidth; }

            // Clamped between Length.Empty and 1000 m.
            set { corridorWidth = value.Clamp(Length.Empty, Length.FromMetres(1000)); }
        }

        public bool OverrideGuidanceRoute { get; set; }

        public Guid GuidanceRouteId { get; set; }

        public int GuidanceForcedTrackedSegmentIdx { get; set; }

        public bool MonitorTouchdown { get; set; }

        public Guid TouchdownMonitorGuidanceSourceId { get; set; }

        public Guid ActualGuidanceRouteId
        {
            // With OverrideGuidanceRoute false this returns LaybackRouteId; with it true it
            // returns GuidanceRouteId.
            get
            {
                return !OverrideGuidanceRoute ? LaybackRouteId : GuidanceRouteId;
            }
        }

        public int ActualGuidanceForcedTrackedSegmentIdx
        {
            get
            {
                return !OverrideGuidanceRoute ? LaybackForcedTrackedSegmentIdx : GuidanceForcedTrackedSegmentIdx;
            }
        }

        public ILaybackValueModel LaybackValueModel { get; set; }

        public RouteHelpers.LaybackRouteAlgorithm LaybackRouteAlgorithm { get; set; }

        /// <summary>
        /// Null is never equal, and the same instance is equal without comparing fields. Otherwise
        /// every setting must match, including the value model through EqualsEx.
        /// </summary>
        public bool Equals(LocalLaybackConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return ReferenceGuidanceSourceId.Equals(other.ReferenceGuidanceSourceId) &&
                   LaybackHeadingOffset.Equals(other.LaybackHeadingOffset) &&

                   LaybackRouteId.Equals(other.LaybackRouteId) &&
                   LaybackForcedTrackedSegmentIdx == other.LaybackForcedTrackedSegmentIdx &&

                   RunIn.Equals(other.RunIn) &&
                   RunOut.Equals(other.RunOut) &&
                   CorridorWidth.Equals(other.CorridorWidth) &&

                   OverrideGuidanceRoute == other.OverrideGuidanceRoute &&
                   GuidanceRouteId.Equals(other.GuidanceRouteId) &&
                   GuidanceForcedTrackedSegmentIdx == other.GuidanceForcedTrackedSegmentIdx &&

                   MonitorTouchdown == other.MonitorTouchdown &&
                   TouchdownMonitorGuidanceSourceId.Equals(other.TouchdownMonitorGuidanceSourceId) &&

                   LaybackValueModel.EqualsEx(other.LaybackValueModel) &&

                   LaybackRouteAlgorithm == other.LaybackRouteAlgorithm;
        }

        /// <summary>
        /// Backing fields written only through the clamping setters, so they stay within their
        /// ranges.
        /// </summary>
        private Length runIn;
        private Length runOut;
        private Length corridorWidth;
    }
}
