/*
 * Keeps a watch group's live regions, watch objects and prediction watch objects in step with its
 * WatchGroupConfig and evaluates them for alerts. ApplyConfig reconciles each live list against
 * the config by a full outer join: entries only in the config are created, entries only in the
 * live list are removed, and matched ones are updated. Evaluate has every watch object test itself
 * against the shared region list, then records whether any object is triggered and raises
 * TriggeredStateChanged when that changes. UpdateConfig copies the incoming config, reapplies it
 * and raises ConfigChanged, returning alert events gathered from removed objects.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.WatchRegions.Properties;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ElleVo.WatchRegions.Models
{
    class WatchGroup : IUniqueName
    {

        /// <summary>
        /// Live watch objects, matched to config entries by Config.DataSourceId during ApplyConfig.
        /// </summary>
        private readonly List<WatchObject> watchObjects;
        /// <summary>
        /// One prediction copy per configured object, named with a " Prediction" suffix and created
        /// with PredictionDuration and the EntryPrediction alert type; emptied whenever prediction
        /// is off.
        /// </summary>
        private readonly List<WatchObject> predictedWatchObjects;
        private readonly List<Region> regions;
        private readonly ElleVo.NavViewCore.Guidance.IGuidanceObjectService guidanceBodyService;
        private readonly ElleVo.Guidance.Models.IGuidanceServiceEx guidanceService;

        public WatchGroup(WatchGroupConfig config, ElleVo.NavViewCore.Guidance.IGuidanceObjectService guidanceBodyService, ElleVo.Guidance.Models.IGuidanceServiceEx guidanceService)
        {
            this.guidanceBodyService = guidanceBodyService;
            this.guidanceService = guidanceService;

            this.watchObjects = new List<WatchObject>();
            this.predictedWatchObjects = new List<WatchObject>();
            this.regions = new List<Region>();

            this.Config = config;

            // The lists are still empty here, so every joined pair has no live side and each
            // configured region and object is created; the returned alert events are discarded.
            this.ApplyConfig();
        }

        public Guid Id => this.Config.Id;

        public string Name => this.Config.Name;

        public string Description => this.Name;

        public WatchGroupConfig Config { get; private set; }

        public IReadOnlyList<WatchObject> WatchObjects => this.watchObjects;
        public IReadOnlyList<Region> Regions => this.regions;

        /// <summary>
        /// Returns an empty list unless the last Evaluate left the group triggered; otherwise it
        /// gathers regions from triggered live watch objects only, not prediction objects, and
        /// Distinct drops a region reported by several objects.
        /// </summary>
        public IList<Region> TriggeredRegions
        {
            get
            {
                var result = new List<Region>();

                if (!IsTriggered)
                    return result;

                
                foreach (var watchObject in this.watchObjects.Where(s => s.IsTriggered))
                {
                    result.AddRange(watchObject.TriggeredRegions);
                }
                return result.Distinct().ToList();
            }
        }

        public bool IsTriggered { get; private set; }


        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Handler exceptions are caught and traced so UpdateConfig still returns its result; a
        /// throwing handler does stop later subscribers in the invocation list from running.
        /// </summary>
        public void NotifyConfigChanged()
        {
            try
            {
                this.ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Trace.Write(e.Message);
            }
        }

        public event EventHandler<EventArgs> TriggeredStateChanged;

        public List<AppCore.Alerts.Models.AlertEvent> UpdateConfig(WatchGroupConfig config)
        {
            // The copy constructor gives the group its own lists of object and region configs, so
            // later edits to the caller's instance are not seen until UpdateConfig is called
            // again.
            this.Config = new WatchGroupConfig(config);
            var result = ApplyConfig();
            NotifyConfigChanged();
            return result;
        }

        /// <summary>
        /// Returns alert events taken from watch objects this pass removes, either because their
        /// config entry is gone or because prediction was turned off.
        /// </summary>
        private List<AppCore.Alerts.Models.AlertEvent> ApplyConfig()
        {
            //
            // Apply Region Configurations
            //
            var pairs = this.regions.FullOuterJoin(
                this.Config.Regions,
                (i, o) => i.Id == o.Id).ToList();

            // Regions are matched by Id, and the pairs are materialized with ToList so adding to
            // or removing from this.regions inside the loop does not change the sequence being
            // iterated. A null region means a config entry with no live region yet; a null conf
            // means a live region no longer configured.
            foreach (var (source, target) in pairs)
            {
                var region = source;
                var conf = target;

                // Each region is handled in its own try, so one failure is only traced and the
                // remaining regions are still applied.
                try
                {
                    if (region == null)
                    {
                        //Add
                        var newRegion = Region.Create(conf, this.guidanceBodyService, this.guidanceService);
                        this.regions.Add(newRegion);
                    }
                    else if (conf == null)
                    {
                        //Remove 
                        foreach (var watchObject in this.watchObjects.Where(s => s.IsTriggered))
                        {
                            // Triggered live and prediction objects are told about the removal
                            // before the region is disposed and dropped from the list.
                            watchObject.RemovingRegion(region);
                        }

                        foreach (var watchObject in this.predictedWatchObjects.Where(s => s.IsTriggered))
                        {
                            watchObject.RemovingRegion(region);
                        }


                        region.Dispose();
                        this.regions.Remove(region);
                    }
                    else
                    {
                        // The region keeps its identity and Id while UpdateConfig swaps in a new
                        // geometry provider.
                        region.UpdateConfig(conf, this.guidanceBodyService, this.guidanceService);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error updating watch group" + e.Message);
                }
            }


            //
            // Apply Watch Object Configurations
            //
            var objectPairs = this.watchObjects.FullOuterJoin(
                this.Config.Objects,
                (i, o) => i.Config.DataSourceId == o.DataSourceId).ToList();
            // Watch objects are matched on Config.DataSourceId, so changing an object's data
            // source in the config removes the old object and creates a new one rather than
            // updating it.
            var results = new List<AppCore.Alerts.Models.AlertEvent>();
            foreach (var (sourceObj, targetObj) in objectPairs)
            {
                var watchObject = sourceObj;
                var conf = targetObj;

                if (watchObject == null)
                {
                    try
                    {
                        // Live objects use a zero TimeSpan and the Entry alert type, unlike the
                        // prediction copies below.
                        var newWatchObject = WatchObject.Create(conf, TimeSpan.Zero, AppCore.Alerts.Models.AlertType.Entry, this.guidanceBodyService,this.guidanceService);
                        this.watchObjects.Add(newWatchObject);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine($"Error creating watch object: {conf.Name} {e.Message}");
                    }
                }
                else if (conf == null)
                {
                    Trace.WriteLine("Removing watch object");
                    this.watchObjects.Remove(watchObject);
                    watchObject.Dispose();

                    // The removed object's remaining alert events are collected and returned to
                    // the caller of ApplyConfig.
                    results.AddRange(watchObject.GetAlertEvents());
                }
                else
                {
                    try
                    {
                        watchObject.UpdateConfig(conf, TimeSpan.Zero, this.guidanceBodyService, this.guidanceService);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine($"Error updating watch object: {conf.Name} {e.Message}");
                    }
                }
            }


            // Example: with UsePrediction true and the default 30 s PredictionDuration this branch
            // keeps one prediction object per configured object; a zero duration or prediction
            // turned off takes the else branch and removes them all.
            if (this.Config.UsePrediction && this.Config.PredictionDuration > TimeSpan.Zero)
            {
                // Joined against the same Objects list by the same DataSourceId key, so the
                // prediction list mirrors the configured objects.
                var predictionPairs = this.predictedWatchObjects.FullOuterJoin(
                    this.Config.Objects,
                    (i, o) => i.Config.DataSourceId == o.DataSourceId).ToList();

                foreach (var (sourceObj, targetObj) in predictionPairs)
                {
                    var watchObject = sourceObj;
                    var conf = targetObj;

                    if (watchObject == null)
                    {
                        try
                        {
                            // A copy of the entry is renamed so the shared config entry keeps its
                            // own name.
                            var newConfig = new WatchObjectConfig(conf)
                            {
                                Name = conf.Name + " Prediction"
                            };
                            var newWatchObject = WatchObject.Create(newConfig, this.Config.PredictionDuration, AppCore.Alerts.Models.AlertType.EntryPrediction, this.guidanceBodyService, this.guidanceService);
                            this.predictedWatchObjects.Add(newWatchObject);
                        }
                        catch
                        {

                        }
                    }
                    else if (conf == null)
                    {
                        watchObject.Dispose();
                        this.predictedWatchObjects.Remove(watchObject);
                        results.AddRange(watchObject.GetAlertEvents());

                    }
                    else
                    {
                        try
                        {
                            // Same renaming as on creation, so the name stays "<name> Prediction"
                            // after every update.
                            var newConfig = new WatchObjectConfig(conf);
                            newConfig.Name = newConfig.Name + " Prediction";
                            watchObject.UpdateConfig(newConfig, this.Config.PredictionDuration, this.guidanceBodyService, this.guidanceService);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            else
            {
                // ToArray takes a snapshot, since removing items from predictedWatchObjects while
                // enumerating it directly would throw InvalidOperationException.
                foreach (var wo in this.predictedWatchObjects.ToArray())
                {
                    this.predictedWatchObjects.Remove(wo);
                    wo.Dispose();
                    results.AddRange(wo.GetAlertEvents());
                }

            }

            return results;
        }

        // A watch group is trigged if its watch objects are triggered. 

        // A watch group will notify when its watch objects change entry, exit, proximity states
        // A watch group may have a snooze feature to suppress triggered events for a duration


        public IEnumerable<AppCore.Alerts.Models.AlertEvent> Evaluate(string sender)
        {
            // Evaluate is an iterator: nothing runs until it is enumerated, and the triggered
            // state below is only updated once the caller has consumed every alert. A disabled
            // group yields nothing and leaves IsTriggered unchanged.
            if (!this.Config.IsEnabled)
                yield break;

            // Union merges live and prediction objects, dropping duplicates by default equality;
            // each object gets the full region list, the AlarmOutside flag and the snooze time, or
            // null when snooze is disabled.
            foreach (var alert in this.watchObjects.Union(this.predictedWatchObjects).SelectMany(watchObject => watchObject.Evaluate(this.regions, this.Config.AlarmOutside, sender, Config.SnoozeEnabled ? Config.SnoozeTime : null)))
            {
                yield return alert;
            }

            UpdateTriggeredState(this.watchObjects.Union(this.predictedWatchObjects).Any(i => i.IsTriggered));
        }

        /// <summary>
        /// TriggeredStateChanged fires only on a change, so repeated evaluations with the same
        /// outcome raise nothing.
        /// </summary>
        private void UpdateTriggeredState(bool currentState)
        {
            if (IsTriggered == currentState)
                return;

            this.IsTriggered = currentState;
            this.TriggeredStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// After this the group holds no objects or regions until UpdateConfig applies a config
        /// again.
        /// </summary>
        public void Cleanup()
        {
            this.watchObjects.ForEach(i => i.Dispose());
            this.watchObjects.Clear();
            this.predictedWatchObjects.ForEach(i => i.Dispose());
            this.predictedWatchObjects.Clear();
            this.regions.Clear();
        }

        /// <summary>
        /// Reads System.Windows.Application.Current.MainWindow as the dialog owner, so it must run
        /// where a WPF application is current; the window opens at 800 by 525, resizable, hidden
        /// from the taskbar, with OK and Cancel buttons.
        /// </summary>
        public void ShowConfigDialog()
        {
            var dialog = new ViewModels.WatchGroupConfigViewModel(this, this.guidanceBodyService, this.guidanceService)
            {
                DialogButtons = ElleVo.Framework.DialogButtons.Ok | ElleVo.Framework.DialogButtons.Cancel
            };
            Framework.DialogHelper.ShowDialog(dialog, null, new Dictionary<string, object>()
            {
                { "Owner", System.Windows.Application.Current.MainWindow  },
                { "SizeToContent", System.Windows.SizeToContent.Manual },
                { "Width", 800 },
                { "Height", 525 },
                { "ShowInTaskbar", false },
                { "ResizeMode", System.Windows.ResizeMode.CanResize }
            });
        }
    }
}
