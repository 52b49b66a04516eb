/*
 * Keeps the in-memory list of watch groups and persists their configs, together with the service
 * config, to a JSON file in the local project config folder. Load clears any existing groups,
 * rebuilds them from the file and starts a background loop that evaluates every group. Unload
 * stops that loop before clearing. Each pass posts the alert events a group returns to the alert
 * service. Any group's ConfigChanged event triggers a full save, and one lock guards the list
 * while evaluation and saving work on copies of it.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.WatchRegions.Models
{
    [Export(typeof(IWatchGroupService))]
    internal class WatchGroupService : IWatchGroupService
    {
        public static Guid WatchGroupServiceId = new Guid("{DB9313B2-A343-49FC-B638-2F14762B0390}");
        private const string DefaultFilename = "WatchGroups.xml";
        private const string DefaultFilenameJson = "WatchGroups.json";
        /// <summary>
        /// Passed to each WatchGroup.Evaluate call as the sender of the alerts it builds.
        /// </summary>
        private static readonly string SenderType = "Watch Group";
        /// <summary>
        /// Guards watchGroups. Copies are taken under it, so iteration and serialization happen
        /// outside the lock.
        /// </summary>
        private readonly object syncLock;
        private readonly List<WatchGroup> watchGroups;
        private readonly AsyncProcessingLoop periodicAsync;
        private readonly IAlertService alertService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;
        private readonly ILogger logger;

        /// <summary>
        /// Created by MEF through this private constructor; the concrete UserGuidanceService is
        /// stored as IGuidanceServiceEx. The loop is created here but only started by Load.
        /// </summary>
        [ImportingConstructor]
        private WatchGroupService(IAlertService alertService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService, ILoggerFactory loggerFactory)
        {
            this.guidanceObjectService = guidanceObjectService;
            this.alertService = alertService;
            this.guidanceService = guidanceService;
            logger = loggerFactory.CreateLogger<WatchGroupService>();

            syncLock = new object();

            watchGroups = new List<WatchGroup>();
            Config = new WatchGroupServiceConfig();
            periodicAsync = new AsyncProcessingLoop();
        }

        private string JsonConfigFilePath => Path.Combine(Common.Config.LocalConfigProjectFolder, DefaultFilenameJson);

        public void SaveConfig() => SaveJson();

        /// <summary>
        /// Copies the group configs under the lock, then writes them with the service config as
        /// indented JSON, replacing the whole file. A failure is shown in a message box and not
        /// rethrown, so callers cannot tell that the save failed.
        /// </summary>
        private void SaveJson()
        {
            try
            {
                List<WatchGroupConfig> configs;

                lock (syncLock)
                {
                    configs = watchGroups
                        .Select(i => i.Config)
                        .ToList();
                }

                var localConfig = new LocalConfig()
                {
                    Config = Config,
                    WatchGroups = configs
                };

                var json = JsonConvert.SerializeObject(localConfig, Formatting.Indented);

                using (var sw = new StreamWriter(File.Create(JsonConfigFilePath)))
                {
                    sw.Write(json);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, caption: "Error", options: MessageBoxButton.OK, image: MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or reading or parsing fails; a failure is shown in
        /// a message box. Load then keeps its current Config and adds no groups.
        /// </summary>
        private LocalConfig LoadJson(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                using (var sr = new StreamReader(path))
                {
                    var json = sr.ReadToEnd();
                    return JsonConvert.DeserializeObject<LocalConfig>(json);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, caption: "Error", options: MessageBoxButton.OK, image: MessageBoxImage.Error);
            }

            return null;
        }

        public Guid Id => WatchGroupServiceId;

        public string Name => "Watch Groups";

        public string Description => Name;

        public WatchGroupServiceConfig Config { get; private set; }

        /// <summary>
        /// Returns an array copy, so callers can iterate while other threads add or remove groups.
        /// The returned list is fixed-size.
        /// </summary>
        public IList<WatchGroup> WatchGroups
        {
            get
            {
                lock (syncLock)
                {
                    return watchGroups.ToArray();
                }
            }
        }

        public event EventHandler<WatchGroupEventArgs> WatchGroupAdded;

        public event EventHandler<WatchGroupEventArgs> WatchGroupRemoved;

        private void NotifyWatchGroupAdded(WatchGroup watchGroup) => WatchGroupAdded?.Invoke(this, watchGroup);

        private void NotifyWatchGroupRemoved(WatchGroup watchGroup) => WatchGroupRemoved?.Invoke(this, watchGroup);

        /// <summary>
        /// Rewrites the whole file whenever any subscribed group reports a config change.
        /// </summary>
        private void OnWatchGroupConfigChanged(object sender, EventArgs e) => SaveConfig();

        public void Load()
        {
            // Clears groups from an earlier Load, clearing their alerts, so calling Load twice
            // does not duplicate groups.
            Cleanup();

            var cfg = LoadJson(JsonConfigFilePath);
            if (cfg != null)
            {
                if (cfg.Config != null)
                {
                    Config = new WatchGroupServiceConfig(cfg.Config);
                }

                if (cfg.WatchGroups != null)
                {
                    // The lock is reentrant for the same thread, so AddWatchGroup can take it
                    // again. WatchGroupAdded handlers run while it is held.
                    lock (syncLock)
                    {
                        foreach (var watchGroupConfig in cfg.WatchGroups)
                        {
                            // A group that fails to build is logged and skipped; the rest still
                            // load.
                            try
                            {
                                var watchGroup = new WatchGroup(watchGroupConfig, guidanceObjectService, guidanceService);
                                AddWatchGroup(watchGroup);
                            }
                            catch (Exception exc)
                            {
                                logger.LogError(exc, "Failed to add watch group.");
                            }
                        }
                    }
                }
            }

            periodicAsync.Interval = TimeSpan.FromSeconds(2);
            periodicAsync.Start(DoPeriodic, CancellationToken.None, TimeSpan.FromSeconds(10));
        }

        public void Unload()
        {
            // Stopped before Cleanup so that no evaluation pass runs against groups being torn
            // down.
            periodicAsync.Stop();
            Cleanup();
        }

        /// <summary>
        /// Does nothing while Config.IsEnabled is false. It iterates a copy, so a group added
        /// mid-pass waits for the next tick. An exception from any group is logged and ends the
        /// pass, skipping the remaining groups until the next tick.
        /// </summary>
        private Task DoPeriodic()
        {
            try
            {
                if (!Config.IsEnabled)
                {
                    return Task.CompletedTask;
                }

                foreach (var watchGroup in WatchGroups)
                {
                    var alertEvents = watchGroup.Evaluate(SenderType);
                    foreach (var alertEvent in alertEvents)
                    {
                        alertService.AddAlert(alertEvent);
                        logger.LogInformation(alertEvent.ToDisplayString());
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Failed to evaluate watch groups");
            }

            return Task.CompletedTask;
        }

        public void AddWatchGroup(WatchGroup watchGroup)
        {
            // Null is ignored. The same instance added twice is stored twice and subscribed twice.
            if (watchGroup == null)
            {
                return;
            }

            lock (syncLock)
            {
                watchGroups.Add(watchGroup);
            }

            watchGroup.ConfigChanged += OnWatchGroupConfigChanged;

            NotifyWatchGroupAdded(watchGroup);
        }

        public void RemoveWatchGroup(WatchGroup watchGroup)
        {
            if (watchGroup == null)
            {
                return;
            }

            lock (syncLock)
            {
                // Removes only the first match. The handler is unhooked and WatchGroupRemoved is
                // raised even if the group was not in the list.
                watchGroups.Remove(watchGroup);
            }

            watchGroup.ConfigChanged -= OnWatchGroupConfigChanged;

            NotifyWatchGroupRemoved(watchGroup);
        }

        public void UpdateConfig(WatchGroupServiceConfig config)
        {
            // Stores a copy, so later edits to the argument do not reach the service. Nothing is
            // written until SaveConfig. A null argument throws in the copy constructor.
            Config = new WatchGroupServiceConfig(config);
        }

        /// <summary>
        /// For each group, the save handler is unhooked first so teardown does not rewrite the
        /// file. One last Evaluate runs, and each returned event is marked cleared at the current
        /// time before posting, then the group's own Cleanup runs. The list is emptied without
        /// raising WatchGroupRemoved.
        /// </summary>
        private void Cleanup()
        {
            if (watchGroups == null)
            {
                return;
            }

            foreach (var watchGroup in WatchGroups)
            {
                watchGroup.ConfigChanged -= OnWatchGroupConfigChanged;

                var alertEvents = watchGroup.Evaluate(SenderType);
                foreach (var alertEvent in alertEvents)
                {
                    alertEvent.ClearEvent(TimeController.UtcNow);
                    alertService.AddAlert(alertEvent);
                    logger.LogInformation(alertEvent.ToDisplayString());
                }

                watchGroup.Cleanup();
            }

            lock (syncLock)
            {
                watchGroups.Clear();
            }
        }

        /// <summary>
        /// Shape of the JSON file: the service config plus one WatchGroupConfig per group.
        /// </summary>
        private class LocalConfig
        {
            public WatchGroupServiceConfig Config { get; set; }

            public List<WatchGroupConfig> WatchGroups { get; set; }
        }
    }
}
