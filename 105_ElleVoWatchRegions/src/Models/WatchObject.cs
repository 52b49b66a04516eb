/*
 * Tracks one watched object's 2D geometry and raises or clears alerts as it overlaps regions or
 * lies outside them. Geometry comes from a provider that GeometryProviderFactory builds from the
 * config; a new config disposes the old provider and builds another. Evaluate compares the
 * geometry with each region and keeps one active alert per region, yielding an event only when an
 * alert starts or ends. Cleared alerts that were acknowledged are kept for a while, so a
 * re-trigger within the snooze window revives the same event instead of raising a new one.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Models;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.Models
{
    internal class WatchObject : IDisposable
    {
        public static WatchObject Create(WatchObjectConfig config, TimeSpan prediction, AlertType type,
            IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService)
        {
            var provider = GeometryProviderFactory.CreateGeometryProvider(config.GeometrySource, string.Empty, 0, config.Radius, config.DataSourceId, config.MaxAge, prediction, guidanceObjectService, guidanceService);
            return new WatchObject(config, type, provider);
        }

        private IGeometryProvider provider;
        /// <summary>
        /// Active alert per region; Evaluate adds an entry on a new alarm and removes it on clear.
        /// </summary>
        private readonly Dictionary<Region, AlertEvent> alertHistory;
        /// <summary>
        /// Acknowledged alerts cleared within their snooze window, kept so GetSnoozedAlert can
        /// revive them.
        /// </summary>
        private readonly Dictionary<Region, AlertEvent> alertSnoozeHistory;

        private WatchObject(IGeometryProvider provider) : this(new WatchObjectConfig(), AlertType.None, provider)
        {
        }

        private WatchObject(WatchObjectConfig config, AlertType type, IGeometryProvider provider)
        {
            alertHistory = new Dictionary<Region, AlertEvent>();
            alertSnoozeHistory = new Dictionary<Region, AlertEvent>();
            Config = config;
            this.provider = provider;
            AlertType = type;
        }

        /// <summary>
        /// Alert history is kept across the swap, so existing alerts clear on the next Evaluate if
        /// the new geometry no longer triggers them.
        /// </summary>
        public void UpdateConfig(WatchObjectConfig config, TimeSpan prediction, IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService)
        {
            provider?.Dispose();
            provider = GeometryProviderFactory.CreateGeometryProvider(config.GeometrySource, string.Empty, 0, config.Radius, config.DataSourceId, config.MaxAge, prediction, guidanceObjectService, guidanceService);
            Config = config;
        }

        public WatchObjectConfig Config { get; private set; }

        public AlertType AlertType { get; set; }

        public bool IsTriggered { get; private set; }

        /// <summary>
        /// Falls back to an empty point when the provider has no geometry, which Evaluate treats as
        /// nothing to check.
        /// </summary>
        public Geometry Get2DGeometry() => provider.Get2DGeometry()?.Geometry ?? Point.Empty;

        /// <summary>
        /// Centroid of the current geometry; when the centroid has no coordinate, each axis falls
        /// back to 0.
        /// </summary>
        public Projected2D Origin
        {
            get
            {
                var centroid = Get2DGeometry().Centroid;
                return new Projected2D(Length.FromProjected2D(centroid.Coordinate?.X ?? 0), Length.FromProjected2D(centroid.Coordinate?.Y ?? 0));
            }
        }

        public Dictionary<Region, AlertEvent> AlertHistory => alertHistory;

        /// <summary>
        /// Regions whose alert has not been cleared.
        /// </summary>
        public IEnumerable<Region> TriggeredRegions => AlertHistory.Where(s => s.Value.IsCleared == false).Select(s => s.Key).Distinct();

        /// <summary>
        /// A region is skipped when its geometry is missing or empty, when it is disabled, or when
        /// it shares this object's data source.
        /// </summary>
        private bool CanEvaluate(Region region)
        {
            if (region.ActualGeometry == null)
            {
                return false;
            }

            if (region.ActualGeometry.Geometry.IsEmpty)
            {
                return false;
            }

            if (!region.Config.IsEnabled)
            {
                return false;
            }

            // Don't check a region that is the same as this WatchObject.
            if (region.Config.DataSourceId == Config.DataSourceId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until the result is enumerated, and IsTriggered updates only
        /// after full enumeration. While this object is disabled or its geometry is empty, it
        /// yields nothing and leaves existing alerts untouched.
        /// </summary>
        public IEnumerable<AlertEvent> Evaluate(List<Region> regions, bool alarmOutside, string sender, TimeSpan? snoozeTime)
        {
            if (!Config.IsEnabled)
            {
                yield break;
            }

            var watchObjectGeometry = Get2DGeometry();
            if (watchObjectGeometry == null)
            {
                yield break;
            }

            if (watchObjectGeometry.IsEmpty)
            {
                yield break;
            }

            foreach (var region in regions)
            {
                bool createAlert = false;

                if (CanEvaluate(region))
                {
                    // Generate alert.
                    if (alarmOutside)
                    {
                        createAlert = !region.ActualGeometry.Contains(watchObjectGeometry);
                    }
                    else
                    {
                        createAlert = region.ActualGeometry.Intersects(watchObjectGeometry);
                    }
                }

                // A region that cannot be evaluated leaves createAlert false, so its alert is
                // cleared here. An alert that is still active yields nothing.
                if (alertHistory.TryGetValue(region, out var alertEvent))
                {
                    if (!createAlert)
                    {
                        // The clear time is the provider's latest update, or now when the provider
                        // reports DateTime.MinValue.
                        var time = provider.LatestUpdate;
                        if (time == DateTime.MinValue)
                        {
                            time = TimeController.UtcNow;
                        }

                        alertEvent.ClearEvent(time);
                        alertHistory.Remove(region);

                        // The snooze window is measured from when the alert was first raised.
                        // Example: with a 5-minute snooze, an alert raised at t, acknowledged and
                        // cleared at t+2 min is kept. Re-triggering at t+4 min revives it; at t+6
                        // min it has expired and a new alert is raised.
                        if (snoozeTime != null && alertEvent.IsAcknowledged && (TimeController.UtcNow - alertEvent.UtcTime) < snoozeTime.Value)
                        {
                            if (alertSnoozeHistory.ContainsKey(region))
                            {
                                alertSnoozeHistory[region] = alertEvent;
                            }
                            else
                            {
                                alertSnoozeHistory.Add(region, alertEvent);
                            }
                        }

                        yield return alertEvent;
                    }
                }
                else if (createAlert)
                {
                    var time = provider.LatestUpdate;
                    if (time == DateTime.MinValue)
                    {
                        time = TimeController.UtcNow;
                    }

                    if (GetSnoozedAlert(snoozeTime, region, out var alertSnooze))
                    {
                        alertHistory.Add(region, alertSnooze);
                        alertSnooze.UtcTimeCleared = null;

                        // The revived alert keeps its original UtcTime, so the shown snooze end is
                        // that time plus snoozeTime.
                        var snoozeTill = (alertSnooze.UtcTime + snoozeTime.Value).ToUserString();
                        alertSnooze.Event = $"{Config.Name} is {(alarmOutside ? "outside" : "inside")} of {region.Name} (Snoozed until {snoozeTill})";

                        yield return alertSnooze;
                    }
                    else
                    {
                        var alert = new AlertEvent() { UtcTime = time, Sender = sender, Type = AlertType, Event = $"{Config.Name} is {(alarmOutside ? "outside" : "inside")} of {region.Name}" };
                        alertHistory.Add(region, alert);

                        yield return alert;
                    }
                }
            }

            IsTriggered = alertHistory.Count > 0;
        }

        /// <summary>
        /// An expired entry is removed when found, so each region's entry is only checked when it
        /// re-triggers.
        /// </summary>
        private bool GetSnoozedAlert(TimeSpan? snoozeTime, Region region, out AlertEvent snoozedAlert)
        {
            snoozedAlert = null;

            if (snoozeTime == null)
            {
                return false;
            }

            if (alertSnoozeHistory.TryGetValue(region, out snoozedAlert))
            {
                if ((TimeController.UtcNow - snoozedAlert.UtcTime) < snoozeTime.Value)
                {
                    return true;
                }
                else
                {
                    alertSnoozeHistory.Remove(region);
                    snoozedAlert = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Disables the shared config object itself, then clears each active alert at the current
        /// time without yielding events or emptying the history. Finally it disposes the provider.
        /// </summary>
        public void Dispose()
        {
            Config.IsEnabled = false;

            foreach (var item in alertHistory.Values)
            {
                item.ClearEvent(TimeController.UtcNow);
            }

            provider.Dispose();
        }

        public List<AlertEvent> GetAlertEvents() => alertHistory.Values.ToList();

        /// <summary>
        /// Clears and drops the region's active alert; any snooze entry for the region stays.
        /// </summary>
        public void RemovingRegion(Region region)
        {
            if (alertHistory.ContainsKey(region))
            {
                alertHistory[region].ClearEvent(TimeController.UtcNow);
                alertHistory.Remove(region);
            }
        }
    }
}
