namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Collections.Generic;

    using Caliburn.Micro;

    using ElleVo.Common.Cad;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.Guidance.Models;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.NavViewCore.Routes;

    /// <summary>
    /// Joins a layback to what its configuration names (the reference body it follows, the lay
    /// route, the touchdown monitor) and works out the touchdown each time the reference moves:
    /// the point the layback length behind the reference, along its heading turned by the layback
    /// heading offset.
    /// </summary>
    internal class LaybackTracker
    {
        private readonly Layback layback;
        private IGuidanceBody referenceBody;

        public LaybackTracker(Layback layback)
        {
            this.layback = layback ?? throw new ArgumentNullException(nameof(layback));
        }

        public LocalLaybackConfig Config { get; private set; }

        public IGuidanceBody ReferenceBody => referenceBody;

        public IGuidanceBody TouchdownMonitorBody { get; private set; }

        public IGuidanceRoute Route { get; private set; }

        public static IGuidanceBody FindGuidanceBody(Guid id) => Find<IGuidanceBody>(id);

        public static IGuidanceRoute FindGuidanceRoute(Guid id) => Find<IGuidanceRoute>(id);

        /// <summary>
        /// The touchdown: the reference position moved by the layback against the heading turned by
        /// the offset (a heading of 0 and a layback of 100 m put it 100 m south of the reference).
        /// </summary>
        public static Projected2D GetTouchdown(Projected2D reference, Angle heading, Angle headingOffset, Length layback)
        {
            return reference.MoveBy((heading + headingOffset).AddDegrees(180.0), layback);
        }

        /// <summary>
        /// Takes the configuration and joins the guidance to the items it names; the layback route
        /// and corridor are rebuilt from the route.
        /// </summary>
        public void Apply(LocalLaybackConfig config)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));

            Detach();

            referenceBody = FindGuidanceBody(config.ReferenceGuidanceSourceId);
            if (referenceBody != null)
            {
                referenceBody.Updated += OnReferenceUpdated;
            }

            Route = FindGuidanceRoute(config.LaybackRouteId);
            TouchdownMonitorBody = config.MonitorTouchdown ? FindGuidanceBody(config.TouchdownMonitorGuidanceSourceId) : null;

            layback.LaybackHeadingOffset = config.LaybackHeadingOffset;

            layback.LaybackGuidance.SetTrackToItem(Route);
            layback.LaybackGuidance.ForcedTrackedSegment = Route?.SegmentAtOrDefault(config.LaybackForcedTrackedSegmentIdx);

            var guidanceRoute = FindGuidanceRoute(config.ActualGuidanceRouteId);
            layback.VehicleRouteGuidance.SetTrackToItem(guidanceRoute);
            layback.VehicleRouteGuidance.ForcedTrackedSegment = guidanceRoute?.SegmentAtOrDefault(config.ActualGuidanceForcedTrackedSegmentIdx);

            layback.TouchdownMonitorGuidance.SetTrackFromItem(TouchdownMonitorBody);
            layback.TouchdownMonitorGuidance.SetTrackToItem(Route);
            layback.ReferenceToMonitorGuidance.SetTrackFromItem(referenceBody);
            layback.ReferenceToMonitorGuidance.SetTrackToItem(TouchdownMonitorBody);

            var segments = Route?.Segments;
            layback.UpdateLaybackRoute(segments == null
                ? new List<PolylineNodeR>()
                : segments.GetLaybackNodes(config.LaybackValueModel.GetLaybackSegments(), config.RunIn, config.RunOut, config.LaybackRouteAlgorithm));
            layback.UpdateLayCorridor(Layback.GetLayCorridorNodes(segments, config.CorridorWidth));
        }

        public void Detach()
        {
            if (referenceBody != null)
            {
                referenceBody.Updated -= OnReferenceUpdated;
                referenceBody = null;
            }
        }

        /// <summary>
        /// Works out the touchdown from the reference's current state and hands it to the layback.
        /// The layback is the value model's at the touchdown's last station on the lay route (the
        /// route start before the first fix).
        /// </summary>
        public void Update()
        {
            var body = referenceBody;
            var config = Config;
            if (body == null || config == null || body.Geographic2D == null || !body.Geographic2D.IsValid || !body.Heading.IsValid)
            {
                return;
            }

            var station = layback.LaybackGuidance?.PointToRouteTracking?.SegmentTrackingData?.Station ?? Length.Empty;
            var laybackLength = config.LaybackValueModel.GetLayback(station);
            if (!laybackLength.IsValid)
            {
                return;
            }

            var touchdown = GetTouchdown(body.Geographic2D.Projected2D, body.Heading, config.LaybackHeadingOffset, laybackLength);
            var touchdownGeographic = touchdown.ToGeographic2D();
            touchdownGeographic.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;

            layback.UpdateData(
                laybackLength,
                config.LaybackHeadingOffset,
                touchdownGeographic,
                body.Geographic2D,
                body.Heading,
                body.VelocityEast,
                body.VelocityNorth,
                layback.ReferenceTargetPosition,
                layback.ForwardBearing);
        }

        private void OnReferenceUpdated(object sender, EventArgs e)
        {
            try
            {
                Update();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Layback update failed. " + ex.Message);
            }
        }

        private static T Find<T>(Guid id) where T : class, IGuidanceObject
        {
            if (id == Guid.Empty)
            {
                return null;
            }

            IGuidanceObjectService service;
            try
            {
                service = IoC.Get<IGuidanceObjectService>();
            }
            catch (Exception)
            {
                return null;
            }

            return service?.FindGuidanceObject<T>(id);
        }
    }
}
