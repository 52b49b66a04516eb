/*
 * Holds the vehicles in a list guarded by syncLock and keeps three things in step with it: the
 * children of dataSource, the children of vehiclesGuidance, and the XML file at WorkingFilePath.
 * Load has to run first. It creates vehiclesGuidance and registers dataSource with the real-time
 * observation service, and only then does ReadFile add each stored vehicle with saving turned off.
 * Add and Remove change the list and data source under the lock, then update guidance,
 * subscriptions and CollectionChanged outside it, and by default rewrite the whole file. Unload
 * empties the list without saving and undoes Load's registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration.License;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.Events;
using ElleVo.Vehicles.Factories;
using ElleVo.Vehicles.LocalizedResources;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// The project's vehicles and their settings, kept in Config/Vehicles.xml of the local project.
    /// Once loaded, each vehicle's data sources and guidance body are listed under the service's own.
    /// </summary>
    [Export(typeof(IVehicleService))]
    [Export(typeof(IVehicleProvider))]
    public class VehicleService : IVehicleService
    {
        private const string DefaultFilename = "Vehicles.xml";
        /// <summary>
        /// Fixed identifier returned by Id, so every instance reports the same one.
        /// </summary>
        public static readonly Guid VehicleServiceId = new Guid("{4C0F7D55-2B3E-4E55-9D7A-6A1E3C5B8F21}");

        /// <summary>
        /// A vehicle whose state is older than this is no longer drawn.
        /// </summary>
        public static readonly TimeSpan MaxDisplayAge = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Handed to VehicleFactory and to UnlicensedRealTimeVehicle for every vehicle read from a
        /// file.
        /// </summary>
        private readonly IFileSyncService fileSyncService;
        /// <summary>
        /// Guards the vehicles list together with dataSource's children. Events, guidance updates
        /// and Save run outside it.
        /// </summary>
        private readonly object syncLock = new object();
        private readonly List<Vehicle> vehicles = new List<Vehicle>();
        private readonly DataSource dataSource;
        /// <summary>
        /// Null until Load and again after Unload. Add and Remove skip it while null, and Load
        /// creates a fresh one without attaching vehicles already in the list.
        /// </summary>
        private VehiclesGuidance vehiclesGuidance;

        /// <summary>
        /// Raised once per actual addition or removal, after the lock is released and before any
        /// Save.
        /// </summary>
        public event EventHandler<VehicleCollectionChangedEventArgs> CollectionChanged;
        /// <summary>
        /// Forwards a vehicle's ConfigChanged, with the vehicle as sender, after the file has been
        /// rewritten. Settings changes only save and do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        [ImportingConstructor]
        public VehicleService(IFileSyncService fileSyncService)
        {
            this.fileSyncService = fileSyncService;
            dataSource = DataSourceFactory.Create(this);
            Settings = new VehicleServiceSettings();
            // Any change to the settings rewrites the whole vehicle file.
            Settings.ConfigChanged += (s, e) => Save();
        }

        /// <summary>
        /// Reads another project's vehicle file, without loading the vehicles.
        /// </summary>
        public static VehicleService CreateFromFile(string fileName)
        {
            // FilePath is set before reading so a later Save writes back to this file. With load
            // false, vehicles are added but not loaded and get no licence check. dataSource is
            // never registered and vehiclesGuidance stays null.
            var service = new VehicleService(IoC.Get<IFileSyncService>()) { FilePath = fileName };
            service.ReadFile(fileName, false);
            return service;
        }

        private string FilePath { get; set; }

        /// <summary>
        /// With no FilePath this is Path.Combine(Config.LocalConfigProjectFolder, "Vehicles.xml").
        /// </summary>
        private string WorkingFilePath => FilePath ?? Path.Combine(Config.LocalConfigProjectFolder, DefaultFilename);

        public Guid Id => VehicleServiceId;

        public string Name => Strings.Vehicles;

        public string Description => Strings.Vehicles;

        public IList<Vehicle> Vehicles
        {
            get
            {
                lock (syncLock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while other
                    // threads add or remove. Changing the copy does not change the service.
                    return vehicles.ToList();
                }
            }
        }

        public VehicleServiceSettings Settings { get; }

        public IFileSyncService FileSyncService => fileSyncService;

        public Vehicle FindVehicle(Predicate<Vehicle> match)
        {
            lock (syncLock)
            {
                // The predicate runs while the lock is held; the result is the first match, or
                // null.
                return vehicles.Find(match);
            }
        }

        /// <summary>
        /// An AIS target that is one of the vehicles (same MMSI) is drawn as the vehicle only.
        /// </summary>
        public bool DrawThisAisTarget(uint mmsi)
        {
            // An MMSI of 0 never matches, so vehicles without one hide no target. For example, a
            // vehicle with MMSI 235000000 makes this return false for target 235000000.
            return FindVehicle(v => v.MMSI != 0 && (uint)v.MMSI == mmsi) == null;
        }

        /// <summary>
        /// The licence limits the number of real-time vehicles; with no licence none can be added.
        /// </summary>
        public bool CanAddRealtimeVehicle()
        {
            // Without app configuration or features, no real-time vehicle may be added.
            var features = IoC.Get<IAppConfiguration>()?.AppFeatures;
            if (features == null)
                return false;
            // UnlicensedRealTimeVehicle instances take no slot. With a limit of 2 and two licensed
            // real-time vehicles, 2 < 2 is false and the answer is no.
            return !features.HasVehicleCountRestriction ||
                   Vehicles.Count(v => v is RealTimeVehicle && !(v is UnlicensedRealTimeVehicle)) < features.VehicleRestrictionCount;
        }

        public bool HasRemoteTelemetryVehicles()
        {
            return Vehicles.OfType<RemoteTelemetryVehicle>().Any();
        }

        public void Add(Vehicle item, bool shouldSave = true)
        {
            lock (syncLock)
            {
                // An item already in the list is ignored: no event, no save, and no second
                // ConfigChanged subscription.
                if (vehicles.Contains(item))
                    return;
                vehicles.Add(item);
                dataSource.AddChild(item.DataSource);
            }
            // Skipped while vehiclesGuidance is null, so a body added then is never attached.
            vehiclesGuidance?.AddChild(item.GuidanceBody);
            item.ConfigChanged += OnVehicleConfigChanged;
            CollectionChanged?.Invoke(this, new VehicleCollectionChangedEventArgs(item, VehicleCollectionChangedEventType.Added));
            // Passing false avoids one file write per vehicle during bulk reads.
            if (shouldSave)
                Save();
        }

        public void Remove(Vehicle item, bool shouldSave = true)
        {
            lock (syncLock)
            {
                // Nothing happens for an item that is not in the list.
                if (!vehicles.Remove(item))
                    return;
                dataSource.RemoveChild(item.DataSource);
            }
            vehiclesGuidance?.RemoveChild(item.GuidanceBody);
            item.ConfigChanged -= OnVehicleConfigChanged;
            CollectionChanged?.Invoke(this, new VehicleCollectionChangedEventArgs(item, VehicleCollectionChangedEventType.Removed));
            if (shouldSave)
                Save();
        }

        public void UnloadAndRemove(Vehicle item, bool shouldSave = true)
        {
            // The vehicle is unloaded while it is still in the list; Unload runs even if the item
            // was never added.
            Unload(item);
            Remove(item, shouldSave);
        }

        public void LoadAndAdd(Vehicle item, bool shouldSave = true)
        {
            // item.Load runs before Add, even if the item is already present and Add will then do
            // nothing.
            Load(item);
            Add(item, shouldSave);
        }

        public void Load(Vehicle item)
        {
            item.Load();
        }

        public void OnLoaded(Vehicle item)
        {
            item.OnLoaded();
        }

        public void Unload(Vehicle item)
        {
            item.Unload();
        }

        public void OnUnloaded(Vehicle item)
        {
            item.OnUnloaded();
        }

        /// <summary>
        /// A missing file leaves no vehicles; a bad vehicle is traced and skipped.
        /// </summary>
        public void Load()
        {
            // Created before ReadFile so that vehicles added from the file get their guidance
            // bodies attached.
            vehiclesGuidance = new VehiclesGuidance();
            RealTimeObservationService.Instance.AddDataSource(dataSource);
            // XDocument.Load would throw on a missing file; the check avoids a traced error on
            // first use.
            if (File.Exists(WorkingFilePath))
                ReadFile(WorkingFilePath, true);
        }

        public void OnLoaded()
        {
            // Iterates a snapshot, so handlers may change the list safely.
            foreach (var vehicle in Vehicles)
                OnLoaded(vehicle);
        }

        public void Unload()
        {
            // shouldSave is false so the file still holds the vehicles for the next Load.
            // Iterating the snapshot allows removal inside the loop.
            foreach (var vehicle in Vehicles)
                UnloadAndRemove(vehicle, false);
            RealTimeObservationService.Instance.RemoveDataSource(dataSource);
            vehiclesGuidance?.Dispose();
            // Later Add and Remove calls then skip guidance.
            vehiclesGuidance = null;
        }

        public void OnUnloaded()
        {
        }

        public void Save()
        {
            try
            {
                // Creates the project's config folder if it does not exist yet, so the write can
                // succeed.
                Directory.CreateDirectory(Path.GetDirectoryName(WorkingFilePath));
                var root = new XElement("Vehicles", new XAttribute("Version", "2.0"), Settings.ToXElement("Settings"));
                // Remote vehicles are not stored, except RemoteTelemetryVehicle.
                foreach (var vehicle in Vehicles.Where(v => !(v is RemoteVehicle) || v is RemoteTelemetryVehicle))
                    root.Add(vehicle.ToXElement("Vehicle"));
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(WorkingFilePath);
            }
            catch (Exception ex)
            {
                // Errors are traced, not thrown, so event handlers that call Save never see them.
                Trace.WriteLine($"Failed to save vehicles: {ex.Message}");
            }
        }

        private void ReadFile(string fileName, bool load)
        {
            try
            {
                // A document whose root is not "Vehicles" returns with no change. A missing or
                // malformed file throws and reaches the outer catch.
                var root = XDocument.Load(fileName).Element("Vehicles");
                if (root == null)
                    return;
                // A Settings element is optional; without it, the current settings remain.
                if (root.Element("Settings") is { } settingsElement)
                    Settings.FromXElement(settingsElement);
                foreach (var element in root.Elements("Vehicle"))
                {
                    try
                    {
                        // The licence is checked per element against vehicles already added, so
                        // the earliest ones in file order stay licensed. With a limit of 2, the
                        // third exact RealTimeVehicle becomes unlicensed. Subclasses are never
                        // demoted.
                        var vehicle = VehicleFactory.Create(element, fileSyncService);
                        // Real-time vehicles beyond the licence's count are kept, but unlicensed.
                        if (load && vehicle.GetType() == typeof(RealTimeVehicle) && !CanAddRealtimeVehicle())
                            vehicle = new UnlicensedRealTimeVehicle(element, fileSyncService);
                        // Only the Load path calls vehicle.Load. If that throws, the vehicle is
                        // not added.
                        if (load)
                            LoadAndAdd(vehicle, false);
                        else
                            Add(vehicle, false);
                    }
                    catch (Exception ex)
                    {
                        // Each element has its own try, so one bad vehicle leaves the others and
                        // those already added in place.
                        Trace.WriteLine($"Failed to load vehicle: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load vehicle file: {ex.Message}");
            }
        }

        private void OnVehicleConfigChanged(object sender, EventArgs e)
        {
            // The file is saved before listeners are told, so they see the stored state.
            Save();
            ConfigChanged?.Invoke(sender, e);
        }
    }
}
