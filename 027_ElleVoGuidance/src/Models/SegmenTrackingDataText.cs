/*
 * Builds the text panels that describe where a position sits relative to a route: station, offset
 * from the route, speeds along and across it, bearings, and distance and time to the end of a
 * segment or of the route. Each class is a composite TextItem whose constructor creates named
 * children and registers them with AddItem. Each UpdateData then copies fields of a
 * PointToRouteTracking into those children with a shared system time. RouteTrackingDetailsText
 * owns a RouteEndText, GeodesicRouteTrackingDetailsText owns two RouteTargetText items, and every
 * station item uses the format list kept on RouteTrackingDetailsText. Missing input makes a panel
 * invalidate itself and its children.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Calculations;
using ElleVo.NavViewCore.Routes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Guidance.Models
{
    /// <summary>
    /// Shows values taken from the true tracking data of the current segment, including distance
    /// and time to reach the end of the segment and the end of the route.
    /// </summary>
    public class GeodesicRouteTrackingDetailsText : TextItem
    {
        private readonly TextItem<Length> stationText;
        private readonly TextItem<Length> distanceFromRoute;
        private readonly TextItem<Length> distanceToRoute;
        private readonly RouteTargetText toEndOfSegmentText;
        private readonly RouteTargetText toEndOfRouteText;
        private readonly TextItem<Angle> forwardAzimuthText;
        private readonly TextItem<Angle> nextForwardAzimuthText;

        public GeodesicRouteTrackingDetailsText(Common.Interfaces.IUniqueName item) : base(item)
        {
            // The station formatter and its option list are the same ones RouteTrackingDetailsText
            // uses, so station strings look alike across panels.
            stationText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Station (T)"), o => Station.Format(o, 4), RouteTrackingDetailsText.StationFormatOptions);
            AddItem(stationText);

            distanceFromRoute = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance from Route"), o => o.ToDistanceString());
            AddItem(distanceFromRoute);
            distanceToRoute = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance to Route"), o => o.ToDistanceString());
            AddItem(distanceToRoute);

            // Azimuths are normalised to a positive angle before being turned into display text,
            // for both the current and the next segment.
            forwardAzimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(Id, "ForwardAzimuth", "Forward Azimuth (T)"), o => o.NormalizePositive().ToDisplayAngleString());
            AddItem(forwardAzimuthText);
            nextForwardAzimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(Id, "NextForwardAzimuth", "Next Forward Azimuth (T)"), o => o.NormalizePositive().ToDisplayAngleString());
            AddItem(nextForwardAzimuthText);

            toEndOfSegmentText = new RouteTargetText(UniqueName.CreateForNamespace(Id, "ToEndOfSegment", "End of Segment (T)"));
            AddItem(toEndOfSegmentText);
            toEndOfRouteText = new RouteTargetText(UniqueName.CreateForNamespace(Id, "ToEndOfRoute", "End of Route (T)"));
            AddItem(toEndOfRouteText);
        }

        public void UpdateData(TimeSpan systemTime, PointToRouteTracking data)
        {
            // The null-conditional chain covers both a missing segment and a segment without true
            // tracking data; either case blanks the whole panel with "--".
            var td = data.SegmentTrackingData?.TrueTrackingData;
            if (td == null)
            {
                this.InvalidateSelfAndChildren("--");
                return;
            }

            stationText.UpdateData(systemTime, td.Station);
            distanceFromRoute.UpdateData(systemTime, td.OffSegmentDistance);
            // Distance to route is the Inverse of the off-segment distance, so both items come
            // from one value.
            distanceToRoute.UpdateData(systemTime, td.OffSegmentDistance.Inverse());
            forwardAzimuthText.UpdateData(systemTime, td.ForwardAzimuth);
            nextForwardAzimuthText.UpdateData(systemTime, td.NextForwardAzimuth);
            // Both targets use the same along-line velocity from data but different distances, so
            // the two arrival times share one speed.
            toEndOfSegmentText.UpdateData(systemTime, data.AlongLineVelocity, td.DistanceToEndOfSegment);
            toEndOfRouteText.UpdateData(systemTime, data.AlongLineVelocity, td.RouteDistanceToEndOfRoute);
        }
    }
    /// <summary>
    /// Holds only a station item, fed from the scaled tracking data instead of the true data.
    /// </summary>
    public class ScaledRouteTrackingDetailsText : TextItem
    {
        private readonly TextItem<Length> stationText;

        public ScaledRouteTrackingDetailsText(Common.Interfaces.IUniqueName item) : base(item)
        {
            stationText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Station"), o => Station.Format(o, 4), RouteTrackingDetailsText.StationFormatOptions);
            AddItem(stationText);

        }
        public void UpdateData(TimeSpan systemTime, PointToRouteTracking data)
        {
            // A missing segment or missing scaled data blanks the station with "--".
            var sd = data.SegmentTrackingData?.ScaledTrackingData;
            if (sd == null)
            {
                this.InvalidateSelfAndChildren("--");
                return;
            }

            stationText.UpdateData(systemTime, sd.Station);
        }


    }

    /// <summary>
    /// Main route tracking panel: speeds along and across the line, station, distance from route
    /// start, closest point, offset from the route, heading to steer and the route end block.
    /// </summary>
    public class RouteTrackingDetailsText : TextItem
    {
        private readonly TextItem<Speed> alongLineVelocityText;
        private readonly TextItem<Speed> crossTrackVelocityText;
        private readonly TextItem<Length> stationText;
        private readonly TextItem<Length> routeDistanceFromStartText;
        private readonly Coordinate2DText closetPointOnSegmentText;
        private readonly TextItem<Length> offSegmentDistanceText;
        private readonly TextItem<Length> distanceToLineText;
        private readonly BearingText forwardBearingText;
        private readonly RouteEndText routeEndText;

        public RouteTrackingDetailsText(Common.Interfaces.IUniqueName item) : base(item)
        {
            // The closest point is displayed against the WGS84 ellipsoid, which the lambda fetches
            // from Geodesy.Instance each time it is called.
            closetPointOnSegmentText = new Coordinate2DText(UniqueName.CreateForNamespace(Id, "Closest Point"), () => Geodesy.Instance.WGS84);

            alongLineVelocityText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Along Line Velocity", "Speed Along Line"), o => o.ToSpeedDisplayString());
            crossTrackVelocityText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Cross Track Velocity", "Speed Cross Track"), o => o.ToSpeedDisplayString());

            routeEndText = new RouteEndText(UniqueName.CreateForNamespace(Id, "RouteEnd", "To End"));

            stationText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Station"), o => Station.Format(o, 4), StationFormatOptions);
            routeDistanceFromStartText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance From Start"), o => o.ToDistanceString());
            offSegmentDistanceText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance from Route"), o => o.ToDistanceString());
            distanceToLineText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance to Route"), o => o.ToDistanceString());
            forwardBearingText = new BearingText(UniqueName.CreateForNamespace(Id, "Forward Bearing", "Heading to Steer"));


            AddItem(alongLineVelocityText);
            AddItem(crossTrackVelocityText);
            AddItem(stationText);
            AddItem(routeDistanceFromStartText);
            AddItem(closetPointOnSegmentText);
            AddItem(offSegmentDistanceText);
            AddItem(distanceToLineText);
            AddItem(forwardBearingText);
            AddItem(routeEndText);

        }
        public TextItem<Length> RouteDistanceFromStartText => routeDistanceFromStartText;
        public RouteEndText RouteEndText => routeEndText;
        public TextItem<Length> StationText => stationText;
        public TextItem<Length> OffSegmentDistanceText => offSegmentDistanceText;
        public BearingText ForwardBearingText => forwardBearingText;

        /// <summary>
        /// Public static list, so any change to it affects every station item built from it in all
        /// three panels. The options differ by decimal places, from none to five, by a leading "i"
        /// and by a trailing "u".
        /// </summary>
        public static List<string> StationFormatOptions = new List<string>()
               {
                    "i #+#0",
                    "i #+#0.0",
                    "i #+#0.00",
                    "#+#0",
                    "#+#0.0",
                    "#+#0.00",
                    "#+#0.000",
                    "#+#0.0000",
                    "#+#0.00000",
                    "i #+#0 u",
                    "i #+#0.0 u",
                    "i #+#0.00 u",
                    "#+#0 u",
                    "#+#0.0 u",
                    "#+#0.00 u",
                    "#+#0.000 u",
                    "#+#0.0000 u",
                    "#+#0.00000 u",
                };

        /// <summary>
        /// Velocities and the route end block update whenever data exists; the segment-dependent
        /// items are touched only when SegmentTrackingData is present, and null data invalidates
        /// the whole panel.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, PointToRouteTracking data)
        {
            if (data != null)
            {

                alongLineVelocityText.UpdateData(systemTime, data.AlongLineVelocity);
                crossTrackVelocityText.UpdateData(systemTime, data.CrossTrackVelocity);
                routeEndText.UpdateData(systemTime, data);
                if (data.SegmentTrackingData != null)
                {
                    // The closest point is passed both converted to geographic form and in its
                    // original form, so the child can show either.
                    var cpos = data.SegmentTrackingData.ClosestPointOnSegment.ToGeographic2D();
                    closetPointOnSegmentText.UpdateData(systemTime, cpos, data.SegmentTrackingData.ClosestPointOnSegment);
                    stationText.UpdateData(systemTime, data.SegmentTrackingData.WorkingUnitStation);
                    routeDistanceFromStartText.UpdateData(systemTime, data.SegmentTrackingData.RouteDistanceFromStartOfRoute);
                    offSegmentDistanceText.UpdateData(systemTime, data.SegmentTrackingData.OffSegmentDistance);
                    distanceToLineText.UpdateData(systemTime, data.SegmentTrackingData.OffSegmentDistance.Inverse());
                    // The heading to steer pairs the forward bearing with the working geodesy's
                    // meridian convergence at the closest point, which comes back in degrees and
                    // is wrapped as an Angle.
                    forwardBearingText.UpdateData(systemTime, data.SegmentTrackingData.ForwardBearing, Angle.FromDegrees(Geodesy.Instance.Working.MeridianConvergence(data.SegmentTrackingData.ClosestPointOnSegment.ToGeographic2D())));
                }
            }
            else
            {
                this.InvalidateSelfAndChildren();
            }
        }
    }



    /// <summary>
    /// Shows distance to a target on the route and, while moving toward it, how long until it is
    /// reached and the UTC time of arrival.
    /// </summary>
    public class RouteTargetText : TextItem
    {
        private readonly TimeOfInterceptText timeOfInterceptText;
        private readonly NullableTimeSpanText timeToInterceptText;
        private readonly TextItem<Length> routeDistanceToEndText;

        public RouteTargetText(Common.Interfaces.IUniqueName item) : base(item)
        {
            timeOfInterceptText = new TimeOfInterceptText(UniqueName.CreateForNamespace(Id, "TimeOfIntercept", "Time of Intercept"));
            timeToInterceptText = new NullableTimeSpanText(UniqueName.CreateForNamespace(Id, "TimeToIntercept", "Time to Intercept"));
            routeDistanceToEndText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance"), o => o.ToDistanceString());
            AddItem(timeOfInterceptText);
            AddItem(timeToInterceptText);
            AddItem(routeDistanceToEndText);
        }

        public void UpdateData(TimeSpan systemTime, Speed alongLineVelocity, Length distanceToTarget)
        {
            // The distance is updated on every call, whatever the speed.
            routeDistanceToEndText.UpdateData(systemTime, distanceToTarget);

            // Speed must exceed 0.0001 m/s, so zero, negative or near-zero speed never reaches the
            // division below, where it would give an infinite, huge or negative time.
            if (alongLineVelocity.IsValid && alongLineVelocity.MetresPerSecond > 0.0001 && distanceToTarget.IsValid)
            {
                // Example: 1500 m at 5 m/s gives 300 s, a time to intercept of five minutes, and
                // the time of intercept becomes TimeController.UtcNow plus those five minutes.
                var timeToTarget = TimeSpan.FromSeconds(distanceToTarget.Metres / alongLineVelocity.MetresPerSecond);
                timeToInterceptText.UpdateData(systemTime, timeToTarget);
                var toTime = TimeController.UtcNow + timeToTarget;
                timeOfInterceptText.UpdateData(systemTime, toTime);
            }
            else
            {
                // DisplayValue is set directly to "--" instead of invalidating, so only the two
                // time items are blanked and the distance updated above stays visible.
                timeToInterceptText.DisplayValue = "--";
                timeOfInterceptText.DisplayValue = "--";
            }
        }
    }

    /// <summary>
    /// Same three children as RouteTargetText, but reads velocity and distance to the end of the
    /// route straight from PointToRouteTracking and checks each input in turn.
    /// </summary>
    public class RouteEndText : TextItem
    {
        private readonly TimeOfInterceptText timeOfInterceptText;
        private readonly NullableTimeSpanText timeToInterceptText;
        private readonly TextItem<Length> routeDistanceToEndText;

        public RouteEndText(Common.Interfaces.IUniqueName item) : base(item)
        {
            timeOfInterceptText = new TimeOfInterceptText(UniqueName.CreateForNamespace(Id, "TimeOfIntercept", "Time of Intercept"));
            timeToInterceptText = new NullableTimeSpanText(UniqueName.CreateForNamespace(Id, "TimeToIntercept", "Time to Intercept"));
            routeDistanceToEndText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Distance"), o => o.ToDistanceString());
            AddItem(timeOfInterceptText);
            AddItem(timeToInterceptText);
            AddItem(routeDistanceToEndText);
        }

        public TextItem<Length> RouteDistanceToEndText => routeDistanceToEndText;


        public void UpdateData(TimeSpan systemTime, PointToRouteTracking data)
        {
            if(data != null)
            {
                // The time items are updated only when the velocity is valid and above 0.0001 m/s,
                // segment data exists and the route distance is valid; for any other non-null data
                // they keep their current values.
                if (data.AlongLineVelocity.IsValid)
                {
                    if (data.AlongLineVelocity.MetresPerSecond > 0.0001)
                    {
                        if (data.SegmentTrackingData != null)
                        {
                            if (data.SegmentTrackingData.RouteDistanceToEndOfRoute.IsValid)
                            {
                                // Time to the end is the remaining route distance divided by the
                                // along-line speed, e.g. 2400 m at 4 m/s gives 600 s.
                                var timeToRoute = TimeSpan.FromSeconds(data.SegmentTrackingData.RouteDistanceToEndOfRoute.Metres / data.AlongLineVelocity.MetresPerSecond);
                                timeToInterceptText.UpdateData(systemTime, timeToRoute);
                                var toTime = TimeController.UtcNow + timeToRoute;
                                timeOfInterceptText.UpdateData(systemTime, toTime);
                            }
                        }
                    }
                }
                // The distance to the end is handled apart from the velocity checks, so it still
                // updates when the speed is invalid or too low.
                if (data.SegmentTrackingData != null)
                {
                    routeDistanceToEndText.UpdateData(systemTime, data.SegmentTrackingData.RouteDistanceToEndOfRoute);
                }
                else
                {
                    // Without segment data only the distance child is invalidated; the two time
                    // items are left alone.
                    routeDistanceToEndText.InvalidateSelfAndChildren();
                }
            }
            else
            {
                // Null data invalidates this block and all three children.
                this.InvalidateSelfAndChildren();
            }
        }

    }

}
