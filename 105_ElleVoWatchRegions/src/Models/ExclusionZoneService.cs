/*
 * Watches an exclusion-zone group of objects and posts alerts from it. The objects are the
 * guidance bodies found in the object service, including nested ones, plus the network-shared
 * guidance calculations, minus any excluded ids. Load reads the JSON settings, subscribes to add
 * and remove events, builds the watch group and starts a loop that runs DoPeriodic every two
 * seconds. The event handlers only set resetObjectsFlag. The next tick consumes the flag and
 * rebuilds the object list, so bursts of changes lead to one rebuild. Unload stops the loop and
 * runs Cleanup, which unsubscribes and clears the group's events.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.WatchRegions.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.WatchRegions.Models
{
    /// <summary>
    /// Exported through MEF as the exclusion zone service, so its dependencies come through the
    /// importing constructor.
    /// </summary>
    [Export(typeof(IExclusionZoneService))]
    class ExclusionZoneService : IExclusionZoneService, IExclusionZoneProvider, IUniqueName, IConfigChanged
    {
        const string DefaultFilename = "ExclusionZones.xml";
        /// <summary>
        /// Settings are read and written only through this JSON file in the local project folder.
        /// </summary>
        const string DefaultFilenameJson = "ExclusionZones.json";
        public static Guid ExclusionZoneServiceId = new Guid("22D230E2-312F-4F6F-AB5D-85FCC73B01B7");
        /// <summary>
        /// Identifier given to the watch group's config. ExclusionZoneServiceId is what Id returns.
        /// </summary>
        public static Guid ExclusionZoneGuid { get; } = new Guid("36F40F8F-12D2-4841-9A21-4AA12056B453");
        /// <summary>
        /// Sender label passed to every WatchGroup.Evaluate call.
        /// </summary>
        static string SenderType = "Exclusion Zone";
        /// <summary>
        /// Only taken in Load, around the replacement of WatchGroup.
        /// </summary>
        private readonly object syncLock;
        private readonly AsyncProcessingLoop periodicAsync;
        private readonly IAlertService alertService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;
        /// <summary>
        /// Set by the add, remove and config-change handlers and cleared by DoPeriodic once the
        /// rebuild succeeds.
        /// </summary>
        private bool resetObjectsFlag;
        [ImportingConstructor]
        ExclusionZoneService(IAlertService alertService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
        {
            this.alertService = alertService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
            this.syncLock = new object();
            Config = new ExclusionZoneServiceConfig();
            ExcludedItems = new ExcludedItems();
            WatchGroup = new WatchGroup(new WatchGroupConfig(ExclusionZoneGuid) { Name = "Exclusion Zone" }, guidanceObjectService, guidanceService);
            WatchGroup.ConfigChanged += OnWatchGroupChanged;
            periodicAsync = new AsyncProcessingLoop();
        }

        void OnGuidanceObjectsAdded(object sender, EventArgs<IGuidanceObject> e)
        {
            // Added items that neither are nor contain a guidance body cannot change the watch
            // list, so they trigger no rebuild.
            if (e.Value.ThisOrChildIsGuidanceBody())
            {
                resetObjectsFlag = true;
            }
        }
        void OnGuidanceObjectsRemoved(object sender, ItemsRemovedEvent e)
        {
            // A rebuild is needed if any removed item is, or contains, a guidance body.
            if (e.OldItems.Any(s => s.ThisOrChildIsGuidanceBody()))
            {
                resetObjectsFlag = true;
            }
        }

        string JsonConfigFilePath => Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, DefaultFilenameJson);

        public void SaveConfig()
        {
            SaveJson();
        }
        public string RowVersion { get; set; }
        [JsonIgnore]
        public bool IsUpdated
        {
            // True while RowVersion is null or empty. Assigning either value empties RowVersion,
            // so afterwards the getter returns true.
            get => string.IsNullOrEmpty(RowVersion);
            set => RowVersion = string.Empty;
        }
        /// <summary>
        /// Writes the GetConfig snapshot as indented JSON. File.Create truncates any existing file.
        /// Errors are shown in a message box and not rethrown, so callers cannot tell whether the
        /// save failed.
        /// </summary>
        void SaveJson()
        {
            try
            {
                string jstr = JsonConvert.SerializeObject(GetConfig(), Formatting.Indented);
                using (var sw = new StreamWriter(File.Create(JsonConfigFilePath)))
                {
                    sw.Write(jstr);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public LocalExclusionConfig GetConfig()
        {
            // Passes a new ExcludedItems filled through UpdateConfig instead of the live instance.
            // Config itself goes in as the live object.
            var excludedItems = new ExcludedItems();
            excludedItems.UpdateConfig(this.ExcludedItems);
            return new LocalExclusionConfig()
            {
                Config = this.Config,
                WatchGroupConfig = new ExclusionWatchGroupConfig(WatchGroup.Config),
                ExcludedItems = excludedItems,
                RowVersion = RowVersion,
            };
        }
        /// <summary>
        /// Returns null both when the file is missing and when reading or parsing fails, after
        /// showing the error. Load treats either case like a first run.
        /// </summary>
        LocalExclusionConfig LoadJson(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;
                using (var sr = new StreamReader(path))
                {
                    var jstr = sr.ReadToEnd();
                    return JsonConvert.DeserializeObject<LocalExclusionConfig>(jstr);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return null;
        }

        public Guid Id { get { return ExclusionZoneServiceId; } }
        public string Name => "Exclusion Zones";
        public string Description => Name;

        public ExclusionZoneServiceConfig Config { get; private set; }

        public WatchGroup WatchGroup { get; private set; }

        public ExcludedItems ExcludedItems { get; set; }

        public void Load()
        {
            // Cleanup runs first, so calling Load again removes the earlier handlers before adding
            // them back and clears the old group's events.
            Cleanup();

            var config = LoadJson(JsonConfigFilePath);
            if (config != null)
            {
                RowVersion = config.RowVersion;
                // A disabled config returns before any handler is attached or the loop is started,
                // which leaves the service idle until Load runs again.
                if (!config.Config.IsEnabled) return;

                this.guidanceObjectService.ItemsAdded += OnGuidanceObjectsAdded;
                this.guidanceObjectService.ItemsRemoved += OnGuidanceObjectsRemoved;
                this.guidanceService.ItemAdded += OnGuidanceCalculationAdded;
                this.guidanceService.ItemRemoved += OnGuidanceCalculationRemoved;

                // The loaded exclusions replace the current instance outright. The object list
                // below is filtered with them.
                ExcludedItems = config.ExcludedItems;
                if (config.Config != null)
                {
                    Config = new ExclusionZoneServiceConfig(config.Config);
                }
                if (config.WatchGroupConfig != null)
                {
                    lock (syncLock)
                    {
                        try
                        {
                            // The object list comes from the live services, not from the file, so
                            // bodies and calculations that exist now are watched unless excluded.
                            var objects = GetWatchObjectConfigs(guidanceObjectService, guidanceService, ExcludedItems);
                            var wgConfig = config.WatchGroupConfig.GetWatchGroupConfig(objects);
                            var watchGroup = new WatchGroup(wgConfig, guidanceObjectService, guidanceService);
                            // The handler is detached from the old group before the swap, so that
                            // group stops raising this service's ConfigChanged.
                            WatchGroup.ConfigChanged -= OnWatchGroupChanged;
                            WatchGroup = watchGroup;
                            WatchGroup.ConfigChanged += OnWatchGroupChanged;
                        }
                        catch (Exception err)
                        {
                            // If the build fails, the previous WatchGroup stays in place.
                            Trace.WriteLine($"Failed to add watch group. {err.Message}");
                        }
                    }
                }
            }
            else
            {
                this.guidanceObjectService.ItemsAdded += OnGuidanceObjectsAdded;
                this.guidanceObjectService.ItemsRemoved += OnGuidanceObjectsRemoved;
                this.guidanceService.ItemAdded += OnGuidanceCalculationAdded;
                this.guidanceService.ItemRemoved += OnGuidanceCalculationRemoved;
                // With no saved file, the flag makes the first tick fill the default group with
                // every current body and shared calculation.
                resetObjectsFlag = true;
            }
            foreach (var calc in guidanceService.Items.OfType<GuidanceCalculation>())
            {
                // Removing before adding keeps exactly one handler per calculation when Load runs
                // more than once. Calculations added later get theirs in
                // OnGuidanceCalculationAdded.
                calc.ConfigChanged -= OnGuidanceCalcConfigChanged;
                calc.ConfigChanged += OnGuidanceCalcConfigChanged;
            }


            // create async processing for guidance calcs
            periodicAsync.Interval = TimeSpan.FromSeconds(2);
            periodicAsync.Start(DoPeriodic, CancellationToken.None, TimeSpan.FromSeconds(10));
        }

        void OnGuidanceCalculationAdded(object sender, EventArgs<GuidanceCalculation> e)
        {
            resetObjectsFlag = true;
            // Subscribing here lets config edits on the new calculation, such as turning sharing
            // on, also trigger a rebuild.
            e.Value.ConfigChanged += OnGuidanceCalcConfigChanged;
        }
        void OnGuidanceCalcConfigChanged(object sender, EventArgs e)
        {
            resetObjectsFlag = true;
        }
        void OnGuidanceCalculationRemoved(object sender, EventArgs<GuidanceCalculation> e)
        {
            resetObjectsFlag = true;
            // Detached so the removed calculation no longer sets the flag.
            e.Value.ConfigChanged -= OnGuidanceCalcConfigChanged;
        }

        /// <summary>
        /// Keeps the group's other settings and replaces only Objects: bodies first, then shared
        /// calculations. The alerts UpdateConfig returns are not posted here.
        /// </summary>
        void ResetGuidanceObjects()
        {
            Trace.WriteLine($"Update config for exclusion zone objects");
            var watchObjects = GetWatchObjects(guidanceObjectService, ExcludedItems).ToList();
            watchObjects.AddRange(GetWatchObjects(guidanceService, ExcludedItems));
            var newConfig = new WatchGroupConfig(WatchGroup.Config)
            {
                Objects = watchObjects,
            };
            this.WatchGroup.UpdateConfig(newConfig);
        }

        /// <summary>
        /// Static twin of the list built in ResetGuidanceObjects, used when the group is created or
        /// reconfigured.
        /// </summary>
        public static IEnumerable<WatchObjectConfig> GetWatchObjectConfigs(IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService, ExcludedItems excluded)
        {
            var guidanceBodies = GetWatchObjects(guidanceObjectService, excluded).ToList();
            guidanceBodies.AddRange(GetWatchObjects(guidanceService, excluded));
            return guidanceBodies;
        }

        static IEnumerable<WatchObjectConfig> GetWatchObjects(IGuidanceObjectService guidanceObjectService, ExcludedItems excluded)
        {
            // find all guidance bodies in object service
            var items = guidanceObjectService.Items.Where(s => s.ThisOrChildIsGuidanceBody()).ToList();

            // Only top-level items that are or contain a body are walked. The recursive overload
            // finds the bodies under them.
            foreach (var item in items)
            {
                foreach (var wo in GetWatchObjects(item, excluded))
                {
                    yield return wo;
                }
            }
        }
        static IEnumerable<WatchObjectConfig> GetWatchObjects(IGuidanceServiceEx guidanceService, ExcludedItems excluded)
        {
            var items = guidanceService.Items.Where(s => s.IsNetworkShared).ToList();

            foreach (var item in items)
            {
                // Calculations are excluded by id one by one. Each kept one is watched through its
                // guidance geometry, enabled, with a 10-second MaxAge and a 10-metre Radius.
                if (excluded.ExcludedGuidanceCalculations.Contains(item.Id)) continue;

                var wo = new WatchObjectConfig
                {
                    Name = item.Name,
                    DataSourceId = item.Id,
                    GeometrySource = GeometrySource.Guidance,
                    IsEnabled = true,
                    MaxAge = TimeSpan.FromSeconds(10),
                    Radius = Length.FromMetres(10),
                };
                yield return wo;
            }
        }
        static IEnumerable<WatchObjectConfig> GetWatchObjects(IGuidanceObject item, ExcludedItems excluded)
        {
            // An excluded item skips its whole subtree, because the break comes before the loop
            // over its children. An excluded group holding two bodies therefore yields nothing.
            if (excluded.ExcludedGuidanceBodies.Contains(item.Id)) yield break;
            // Non-body items yield no config themselves but are still searched for bodies among
            // their children.
            if (item is GuidanceBody guidanceBody)
            {
                var wo = new WatchObjectConfig
                {
                    Name = item.Name,
                    DataSourceId = item.Id,
                    GeometrySource = GeometrySource.Body,
                    IsEnabled = true,
                    MaxAge = TimeSpan.FromSeconds(10),
                    Radius = Length.FromMetres(10),
                };
                yield return wo;
            }
            foreach (var child in item.Children)
            {
                foreach (var wo in GetWatchObjects(child, excluded))
                {
                    yield return wo;
                }
            }
        }


        public void Unload()
        {
            // The loop is stopped before Cleanup evaluates and clears the group.
            periodicAsync.Stop();

            Cleanup();
        }

        public event EventHandler<EventArgs> ConfigChanged;

        Task DoPeriodic()
        {
            try
            {
                // Disabled service: the tick does nothing but stays scheduled, so re-enabling
                // through UpdateConfig resumes work without another Load.
                if (!Config.IsEnabled) return Task.CompletedTask;

                if (WatchGroup == null) return Task.CompletedTask;

                if (!WatchGroup.Config.IsEnabled)
                {
                    // Each tick forces the group back on, so turning the group off does not stick
                    // while the service is enabled.
                    WatchGroup.Config.IsEnabled = true;
                }

                if (resetObjectsFlag)
                {
                    ResetGuidanceObjects();
                    // Cleared only after a successful rebuild. If ResetGuidanceObjects throws, the
                    // flag stays set and the next tick retries.
                    resetObjectsFlag = false;
                }

                // Each event the evaluation returns is posted to the alert service and traced.
                var evts = WatchGroup.Evaluate(SenderType);
                foreach (var evt in evts)
                {
                    alertService.AddAlert(evt);
                    Trace.WriteLine(evt.ToDisplayString());
                }
            }
            catch (Exception err)
            {
                // Exceptions are traced and swallowed so they never fault the returned task.
                Trace.WriteLine(err.Message);
            }

            return Task.CompletedTask;
        }

        public void UpdateConfig(ExclusionZoneServiceConfig config)
        {
            // Stores a copy of the caller's config and does not subscribe, unsubscribe or start
            // the loop. DoPeriodic reads IsEnabled on each tick.
            Config = new ExclusionZoneServiceConfig(config);
            NotifyConfigChanged();
        }

        void Cleanup()
        {
            this.guidanceService.ItemAdded -= OnGuidanceCalculationAdded;
            this.guidanceService.ItemRemoved -= OnGuidanceCalculationRemoved;
            this.guidanceObjectService.ItemsAdded -= OnGuidanceObjectsAdded;
            this.guidanceObjectService.ItemsRemoved -= OnGuidanceObjectsRemoved;

            // Each event the current group still reports is closed at the current controller time
            // and posted, so its alert is cleared rather than left open.
            foreach (var evt in WatchGroup.Evaluate(SenderType))
            {
                evt.ClearEvent(TimeController.UtcNow);
                alertService.AddAlert(evt);
                Trace.WriteLine(evt.ToDisplayString());
            }

            this.WatchGroup?.Cleanup();
        }

        void OnWatchGroupChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Merges the incoming exclusions into the existing instance and rebuilds the object list
        /// with them. Unlike the periodic rebuild, it posts the events the group returns for the
        /// change.
        /// </summary>
        public void UpdateConfig(LocalExclusionConfig assetConfig)
        {
            RowVersion = assetConfig.RowVersion;
            ExcludedItems.UpdateConfig(assetConfig.ExcludedItems);
            var wgConfig = assetConfig.WatchGroupConfig.GetWatchGroupConfig(GetWatchObjectConfigs(guidanceObjectService, guidanceService, ExcludedItems));
            var evts = WatchGroup.UpdateConfig(wgConfig);
            foreach (var evt in evts)
            {
                alertService.AddAlert(evt);
            }


            NotifyConfigChanged();
        }
    }
}
