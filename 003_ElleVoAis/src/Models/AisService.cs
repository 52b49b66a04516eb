/*
 * Keeps the live set of AIS targets keyed by MMSI, creating or updating them from decoded messages
 * and raising added and removed events. Each target's data source becomes a child of the service's
 * own source, which Load registers with the real-time observation service and OnUnloaded removes.
 * A one-minute timer drops targets whose position has not updated within Timeout. A range-sorted
 * list, filled by the reference-position overload of AddOrUpdate, caps how many targets that path
 * accepts and feeds RemoveExcess. Static graphic config, from XML or UpdateConfig, is merged
 * against current targets and creates placeholder targets for configured MMSIs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework.Framework;
using ElleVo.Framework.LocalStorage;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.SimOps;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Ais.Models.SimOps;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Vehicles;
using System.Windows;

namespace ElleVo.Ais.Models
{
    [Export(typeof(IAisService))]
    internal class AisService : IAisService, IAisTargetService, IUniqueName, ISimOpsVehicleProvider, ILoadable
    {
        private readonly IVehicleProvider vehicleProvider;
        private readonly Timer removalTimer;
        private readonly DataSource dataSource;
        /// <summary>
        /// Written by the AddOrUpdate paths, by the timer callback on a thread-pool thread and by
        /// config application.
        /// </summary>
        private readonly ConcurrentDictionary<uint, AisTarget> aisTargets;
        /// <summary>
        /// Holds the range from the last reference position for each target that arrives through
        /// the range-aware AddOrUpdate, sorted nearest first.
        /// </summary>
        private readonly RangeRefList ranges;
        [ImportingConstructor]
        private AisService(IVehicleProvider vehicleProvider, IFileSyncService fileService, ILocalStorageProvider  storageProvider
            )
        {
            this.vehicleProvider = vehicleProvider;
            FileService = fileService;
            // The stored value is in seconds and overwrites the static default shared by every
            // instance.
            if (storageProvider.ApplicationLocalStorage.Exists(MaxDisplayAgeKey))
            {
                MaxDisplayAge = TimeSpan.FromSeconds(storageProvider.ApplicationLocalStorage.Get<int>(MaxDisplayAgeKey));
            }
            aisTargets = new ConcurrentDictionary<uint, AisTarget>();
            Config = new AisServiceConfig();
            ranges = new RangeRefList();
            dataSource = DataSourceFactory.Create(this);
            Timeout = TimeSpan.FromMinutes(100);
            // Field initializers run before this body, so removalTimeSpan is already one minute.
            // The timer starts here, before Load, and fires first after one minute and then every
            // minute.
            removalTimer = new Timer(_ => OnTick(), null, removalTimeSpan, removalTimeSpan);
        }

        public XElement ToXElement(XName name) => Config.ToXElement(name);
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            Config.FromXElement(element);
            ApplyStaticConfig(Config.TargetGraphics);
        }

        private void OnTick()
        {
            // Exceptions are swallowed because an unhandled exception in a Timer callback would
            // end the process.
            try
            {
                // The expired entries are snapshotted with ToArray before removal. A target counts
                // as expired when its last position update is older than Timeout, which defaults
                // to 100 minutes.
                foreach (var kvp in aisTargets.Where(s => 
                    TimeController.UtcNow - s.Value.DynamicData.UtcPositionLastUpdated > Timeout).ToArray())
                {
                RemoveTarget(kvp.Value);
                }
            } catch (Exception){}
        }

        public Guid Id { get; } = new Guid("5898068C-595B-4AB0-B2BF-3B672A326A45");

        public string Name { get; } = "AIS Service";

        public string Description { get; } = "AIS Service";

        private readonly TimeSpan removalTimeSpan = TimeSpan.FromMinutes(1);

        public IEnumerable<IAisTarget> Items => aisTargets.Values;
        public event EventHandler<AisTargetEventArgs> TargetAdded;
        public event EventHandler<AisTargetEventArgs> TargetRemoved;
        public event EventHandler<EventArgs> ConfigChanged;
        public TimeSpan Timeout { get; set; }
        public IFileSyncService FileService { get; }
        private ElleVo.Guidance.Models.GuidanceObject guidanceTarget;

        public AisServiceConfig Config { get; private set; }
        public AisLayerConfig DefaultAisLayerConfig => Config.DefaultAisLayerConfig;

        public void NotifyConfigChanged()
        {
            try
            {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the MMSI is new or the incoming static hash differs from the target's,
        /// compared before Update runs; an existing target with an unchanged hash returns false.
        /// </summary>
        public bool AddOrUpdateFromSubscriber(ICommonDynamic commonDynamic)
        {
            if(aisTargets.TryGetValue(commonDynamic.Mmsi, out var target))
            {
                var outcome = target.StaticHash != commonDynamic.StaticHash;
                target.Update(commonDynamic);
                return outcome;
            }

            var uN = UniqueName.CreateForNamespace(Id, commonDynamic.Mmsi.ToString());
            var newTarget = new AisTarget(uN.Id, commonDynamic);
            AddTarget(newTarget);
            return true;
        }

        public IAisTarget AddOrUpdate(IAisMessage message)
        {
            // Dynamic is tested first, so a message that is both takes the dynamic route; other
            // message kinds return null.
            if (message is ICommonDynamic dynamicMessage)
            {
                return AddOrUpdate(dynamicMessage);
            }

            if (message is AisMessageStatic staticMessage)
            {
                return AddOrUpdate(staticMessage);
            }

            return null;
        }

        /// <summary>
        /// Static data never creates a target; it returns the target only when one exists for the
        /// MMSI and Update reports a change, and null otherwise.
        /// </summary>
        private IAisTarget AddOrUpdate(AisMessageStatic staticMessage)
        {
            if(aisTargets.TryGetValue(staticMessage.Mmsi, out var target) && target.Update(staticMessage))
            {
                return target;
            }

            return null;
        }

        private IAisTarget AddOrUpdate(ICommonDynamic commonDynamic)
        {
            if(aisTargets.TryGetValue(commonDynamic.Mmsi, out var target))
            {
                target.Update(commonDynamic);
                return target;
            }

            var uN = UniqueName.CreateForNamespace(Id, commonDynamic.Mmsi.ToString());
            var newTarget = new AisTarget(uN.Id, commonDynamic);
            AddTarget(newTarget);
            return newTarget;
        }

        /// <summary>
        /// Works like the plain dynamic path but also records the range, so the sorted list covers
        /// every target accepted through the maxItems gate.
        /// </summary>
        private IAisTarget AddOrUpdate(ICommonDynamic commonDynamic, Length range)
        {
            if(aisTargets.TryGetValue(commonDynamic.Mmsi, out var target))
            {
                ranges.AddOrUpdateOrdered(new RangeRef(commonDynamic.Mmsi, range));
                target.Update(commonDynamic);
                return target;
            }

            var uN = UniqueName.CreateForNamespace(Id, commonDynamic.Mmsi.ToString());
            var newTarget = new AisTarget(uN.Id, commonDynamic);
            AddTarget(newTarget);
            ranges.AddOrUpdateOrdered(new RangeRef(commonDynamic.Mmsi, range));
            return newTarget;
        }


        private void AddTarget(AisTarget target)
        {
            // TryAdd fails when the MMSI is already present, and then setup and TargetAdded are
            // skipped, so each MMSI is announced once.
            if(!aisTargets.TryAdd(target.Mmsi, target))
            {
                return;
            }

            SetupTarget(target);
            TargetAdded?.Invoke(this, new AisTargetEventArgs(target));
        }

        private void SetupTarget(AisTarget target)
        {
            // Links the vehicle whose MMSI matches; the target's data source, if it has one,
            // becomes a child of the service's source.
            target.WithRealTimeVehicle(vehicleProvider.FindVehicle(i => i.MMSI == target.Mmsi));
            if(target.DataSource != null)
            {
                dataSource.AddChild(target.DataSource);
            }
        }

    private void RemoveTarget(IAisTarget target)
        {
            if(target == null)
            {
                return;
            }

            // Targets that refuse removal stay in both the dictionary and the range list.
            if(!target.CanRemove())
            {
                return;
            }

            if(!aisTargets.TryRemove(target.Mmsi, out var at))
            {
                return;
            }
            var r = ranges.FirstOrDefault(s => s.Mmsi == target.Mmsi );
            if(r != null)
            {
                ranges.Remove(r);
            }

            if(target.DataSource != null)
            {
                dataSource.RemoveChild(target.DataSource);
            }

            // The event fires after the target has left the dictionary and its data source has
            // been detached.
            TargetRemoved?.Invoke(this, new AisTargetEventArgs(target));
        }

        public IAisTarget Find(uint mmsi)
        {
            if(!aisTargets.TryGetValue(mmsi, out var target))
            {
                return null;
            }

            return target;
        }

        public void UpdateConfig(AisServiceConfig config, bool isRemoteUpdate = false)
        {
            if(config == null)
            {
                return;
            }
            // Graphics are applied to the current targets before Config is replaced; IsUpdated is
            // true for local changes and false for remote ones.
            ApplyStaticConfig(config.TargetGraphics);
            Config = config;
            Config.IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyStaticConfig(IReadOnlyList<AisTargetGraphicConfig> items)
        {
            if(items == null)
            {
                return;
            }

            // ToList materializes the join before AddTarget can change aisTargets; each pair holds
            // null on the side that has no matching MMSI.
            foreach(var ( target, staticConfig) in
                aisTargets.Values.FullOuterJoin(items, (i, o) => i.Mmsi == o.MMSI).ToList())
            {

                if(target == null)
                {
                    // A configured MMSI with no target gets a placeholder carrying DynamicNoData,
                    // so it exists before any position report arrives.
                    var t = new AisTarget(
                        UniqueName.CreateForNamespace(Id, staticConfig.MMSI.ToString()).Id,
                        new DynamicNoData(staticConfig.MMSI));
                    t.UpdateStaticConfig(staticConfig, FileService);
                    AddTarget(t);
                }
                else if(staticConfig == null && target.AisStaticConfig != null)
                {
                    // The target has lost its config, so the config is cleared and its data source
                    // detached, but the target itself stays.
                    target.UpdateStaticConfig(null, FileService);
                

                    if(target.DataSource != null)
                    {
                        dataSource.RemoveChild(target.DataSource);
                    }
                }
                else if(target.AisStaticConfig == null)
                {
                    // Reached when the target gains a config and also when neither side has one,
                    // in which case null is applied; SetupTarget then relinks the vehicle and
                    // attaches the data source if there is one now.
                    target.UpdateStaticConfig(staticConfig, FileService);
                    SetupTarget(target);
                }
                else
                {
                    // Both sides are present, so the existing config is refreshed.
                    target.UpdateStaticConfig(staticConfig, FileService);
                }
            }
        }

        public void UpdateStaticConfig(AisTargetGraphicConfig item)
        {
            if(item == null)
            {
                return;
            }

            // Unknown MMSIs are ignored. The target's old entry is removed from
            // Config.TargetGraphics before the new one is added, so the old one is not left beside
            // it.
            if(aisTargets.TryGetValue(item.MMSI, out var target))
            {
                if(target.AisStaticConfig != null)
                {
                    Config.TargetGraphics.Remove(target.AisStaticConfig.Config);
                }

                target.UpdateStaticConfig(item, FileService);
                Config.TargetGraphics.Add(item);
                Config.IsUpdated = true;
                NotifyConfigChanged();
            }
        }     

        public void Load()
        {
            // Load creates the guidance targets and registers the data source; OnUnloaded undoes
            // both.
            guidanceTarget = new AisGuidanceTargets(this);
            RealTimeObservationService.Instance.AddDataSource(dataSource);
        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
        }

        public void OnUnloaded()
        {
            // The timer is disposed first so that expiry no longer starts while the targets are
            // torn down.
            removalTimer.Dispose();
            RealTimeObservationService.Instance.RemoveDataSource(dataSource);
            foreach (var t in aisTargets)
            {
                t.Value.Dispose();
            }
            aisTargets.Clear();
            guidanceTarget.Dispose();
            guidanceTarget = null;
        }

        /// <summary>
        /// Defaults to ten minutes and is replaced in the constructor from local storage when the
        /// key exists.
        /// </summary>
        public static TimeSpan MaxDisplayAge { get; set; } = TimeSpan.FromMinutes(10);
        public static string MaxDisplayAgeKey { get; set; } = "AisMaxDisplayAgeSeconds";

        string ISimOpsVehicleProvider.DisplayName => "AIS";

        /// <summary>
        /// Lists only targets that have a static config; each access builds new SimOpsVehicle
        /// wrappers.
        /// </summary>
        public IReadOnlyList<IVehicle> SimOpsVehicles => Items
            .Where(i => i.AisStaticConfig != null)
            .Select(i => new SimOpsVehicle(i)).ToList();

       
        /// <summary>
        /// Geodesic distance on the WGS84 ellipsoid from the reference point to the target's
        /// reported position.
        /// </summary>
        private static Length Range(ICommonDynamic target, Geographic2D sourceWGS84)
        {
            var tg = new Geographic2D(target.Latitude, target.Longitude, GeodeticConstants.WGS84Geo2DCrsCode);
            return Geodesy.Instance.WGS84.Inverse(sourceWGS84, tg).Range;
        }
        public IAisTarget AddOrUpdate(IAisMessage message, Geographic2D wgs84, int maxItems)
        {
            // Static messages bypass the range gate.
            if (message is ICommonStatic staticMessage)
            {
                return AddOrUpdate(staticMessage);
            }
            if (message is ICommonDynamic dynamicMessage)
            {
                var range = Range(dynamicMessage, wgs84);
                // With more than maxItems ranges, a dynamic message is kept only if its MMSI owns
                // the entry at index maxItems - 1 or it is strictly closer than that entry.
                // Otherwise it returns null and nothing is stored, even for a known MMSI. For
                // example, maxItems 3 with ranges 1, 2, 4, 9, 12 km gives a cutoff of 4 km, so 3
                // km is accepted and 5 km is not.
                if(ranges.Count > maxItems)
                {
                    var furthest = ranges[maxItems - 1];
                    if(furthest.Mmsi == dynamicMessage.Mmsi)
                    {
                        return AddOrUpdate(dynamicMessage, range);
                    }

                    if(range < furthest.Range)
                    {
                        return AddOrUpdate(dynamicMessage, range);
                    }
                }
                else
                {
                    // At or below maxItems ranges, every dynamic message is accepted.
                    return AddOrUpdate(dynamicMessage, range);
                }
            }

            return null;
        }

        public List<uint> RemoveExcess(int maxItems)
        {
            var s = new List<uint>();
            if(ranges.Count > maxItems)
            {
                // Walks from the end down to index maxItems + 1, so maxItems + 1 entries remain;
                // for example, six entries with maxItems 3 remove indices 5 and 4. Each range
                // entry is dropped before RemoveTarget, and its MMSI is returned even when
                // CanRemove keeps the target.
                for (var i = ranges.Count - 1; i > maxItems; i--)
                {
                    var r = ranges[i];
                    ranges.RemoveAt(i);
                    var t = aisTargets[r.Mmsi];
                    RemoveTarget(t);
                    s.Add(r.Mmsi);
                }
            }
            return s;
        }
    }
}
