/*
 * Keeps the project's ordered list of devices. It creates them through imported factories matched
 * by metadata, stores the list as XML in the local project configuration folder, and reports
 * additions, removals and reorders through CollectionChanged. Load reads the file and hangs each
 * device's data source under one aggregate source published to the real-time observation service.
 * OnLoaded then adds alarms, registers a report creator and starts the serial port monitor. Unload
 * and OnUnloaded undo these steps, and OnUnloaded disposes the data source that Load created, so
 * it must follow Load. A change to any device rewrites the whole file before DeviceModified is
 * raised.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration.License;
using ElleVo.Devices.Reports;
using ElleVo.Devices.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.IODevice;
using ElleVo.IODevice.Events;
using ElleVo.IODevice.IO;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Devices
{
    /// <summary>
    /// One class is exported under three MEF contracts, so importers of the device controller, the
    /// device service or the module list all find it.
    /// </summary>
    [Export(typeof(IDeviceController))]
    [Export(typeof(IDeviceService))]
    [Export(typeof(IModule))]
    [ModuleMetadata(Priority = 210)]
    public class DeviceController : ModuleBase, IDeviceController, IUniqueName, IDeviceService, ILayoutItemFactory
    {
        /// <summary>
        /// Joined with the local project configuration folder in ConfigFilePath, so each project
        /// keeps its own device list.
        /// </summary>
        internal const string ConfigFilename = "IO.xml";

        #region Import/Export

        [Import]
        private IAppConfiguration appConfig;

        /// <summary>
        /// AllowDefault leaves this null when nothing exports the contract, which is why SaveConfig
        /// checks it before notifying.
        /// </summary>
        [Import(AllowDefault = true)]
        private IMonitorChanges changeMonitor;

        #endregion Import/Export

        /// <summary>
        /// Guards devices in the Devices getter, add, remove and move operations; the load, save
        /// and lifecycle loops iterate the list without taking it.
        /// </summary>
        private object syncLock;

        /// <summary>
        /// Kept so Unload can remove the same instance that OnLoaded registered with the control
        /// service locator.
        /// </summary>
        private INavViewReportCreator reportCreator;

        /// <summary>
        /// Id takes the fixed static UniqueId, so every instance reports the same identity.
        /// </summary>
        private DeviceController()
        {
            Id = UniqueId;
            syncLock = new object();
            devices = new List<Device>();
        }

        /// <summary>
        /// Lazy exports create each factory only when Value is read, NonShared gives this part its
        /// own factory instances, and recomposition lets the set change after construction.
        /// </summary>
        [ImportMany(RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        private IEnumerable<Lazy<IDeviceFactory, IDeviceMetaData>> DeviceFactories { get; set; }

        /// <summary>
        /// Merges a device's resource dictionary into the application resources. The Contains check
        /// keeps a dictionary shared by several devices from being merged twice, and a null device
        /// or null dictionary is ignored.
        /// </summary>
        private void AddDeviceResourcesToApplication(Device device)
        {
            if (device != null)
            {
                var dict = device.Resources;
                if (dict != null && !Application.Current.Resources.MergedDictionaries.Contains(dict))
                {
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                }
            }
        }

        public Device CreateDeviceFromName(string name)
        {
            // First throws InvalidOperationException when no factory has this display name;
            // CreateDevice turns that into a null result. Each call gets a fresh Guid, so the new
            // device is never confused with a saved one.
            var device = DeviceFactories.First(i => i.Metadata.Name == name).Value.CreateDevice(Guid.NewGuid());
            AddDeviceResourcesToApplication(device);
            return device;
        }

        public Device CreateDeviceFromModuleName(string moduleTypeName, Guid? id)
        {
            // Used when restoring from XML: the saved Id keeps the device's identity across
            // sessions, and a missing Id falls back to a new Guid. An unknown module name throws,
            // which FromXElement catches per element.
            var device = DeviceFactories.First(i => i.Metadata.Module.Name == moduleTypeName).Value.CreateDevice(id ?? Guid.NewGuid());
            AddDeviceResourcesToApplication(device);
            return device;
        }

        private IEnumerable<string> GetAvailableDeviceOptions()
        {
            // Copied to a list so callers get a fixed snapshot even if recomposition later changes
            // the factories.
            return DeviceFactories.Select(d => d.Metadata.Name).ToList();
        }

        private string ConfigFilePath
        {
            get { return Path.Combine(Common.Config.LocalConfigProjectFolder, ConfigFilename); }
        }

        #region IDeviceController Interface implementation

        public Guid Id { get; protected set; }

        public string Name { get { return LocalizedResources.Strings.Devices; } }

        public string Description { get { return LocalizedResources.Strings.Devices; } }

        public IEnumerable<Device> Devices
        {
            // Protect the collection by returning a copy of it
            get { lock (syncLock) { return devices.ToArray(); } }
        }

        /// <summary>
        /// Always writes the full list, so any add, remove, move or device change rewrites the
        /// whole file. Failures are only traced, so callers carry on with the in-memory list even
        /// when the file is stale.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                var doc = XDocumentHelper.SaveDocument(ConfigFilePath, new XComment("4D Nav IO Configuration"), ToXElement("IOConfig"));
                if (changeMonitor != null)
                    changeMonitor.NotifyOfChange(UniqueId, doc);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to save IO configuration: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The helper is given the expected root name and FromXElement as the callback that
        /// rebuilds the devices; any exception is traced and swallowed.
        /// </summary>
        public void LoadConfig()
        {
            try
            {
                XDocumentHelper.LoadDocument(ConfigFilePath, "IOConfig", FromXElement);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load IO configuration: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the root element with a Version attribute and adds a Devices child only when the
        /// list is non-empty. Each device element is named after the device's runtime type name. On
        /// load, that name is compared with the factory's Metadata.Module.Name, so the two must
        /// agree for a device to come back.
        /// </summary>
        private XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            // Can only add as many elements if the device list is not empty
            if (devices.Any())
            {
                var ele = new XElement("Devices", new XAttribute("Version", "1.0"));
                foreach (var item in devices)
                {
                    try
                    {
                        var xele = item.ToXElement(item.GetType().Name);
                        // Device serializers must not write their own Id attribute: adding a
                        // second attribute with the same name throws, and the catch below would
                        // then leave that device out of the file.
                        xele.Add(new XAttribute("Id", item.Id));
                        ele.Add(xele);
                    }
                    catch (Exception)
                    {
                        // Catch any exceptions when adding the device.  A bad device should never affect other devices.
                        // Skip it.
                    }
                }
                element.Add(ele);
            }
            return element;
        }

        /// <summary>
        /// A null root is ignored. Each child element creates a device through the factory for its
        /// module name, restores its settings, appends it to the current list and raises the added
        /// event. Event wiring and data-source registration are left to Load, which runs right
        /// after.
        /// </summary>
        private void FromXElement(XElement element)
        {
            if (element == null)
                return;
            var devs = element.Element("Devices");
            if (devs != null)
            {
                foreach (var ele in devs.Elements())
                {
                    try
                    {
                        //  If the device doesn't have an Id; set it
                        Guid? id = (Guid?)ele.Attribute("Id");
                        var device = CreateDeviceFromModuleName(ele.Name.LocalName, id);
                        if (device != null)
                        {
                            device.FromXElement(ele);
                            devices.Add(device);
                            NotifyDeviceAdded(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("Failed to load device: {0}", ex.Message));
                    }
                }
            }
        }

        #region Device List Modification

        /// <summary>
        /// Attached in Load and AddDevice. It saves first so the file reflects the change before
        /// listeners react, and forwards the device as the sender.
        /// </summary>
        private void OnDeviceConfigurationChanged(object sender, EventArgs e)
        {
            // Attempt to save configuration, but do not fail.
            SaveConfig();

            // Notify clients of the modification event.
            NotifyDeviceModified(sender, e);
        }

        /// <summary>
        /// Routes raw data to the device whose Id equals the event's source Id, passing the whole
        /// buffer as offset 0 and its full length; data with no matching device is dropped.
        /// </summary>
        private void OnRawDataRead(object sender, RawDataEventArgs e)
        {
            // Find the device that the data belongs to.
            var device = devices.FirstOrDefault(d => d.Id == e.SourceId);
            if (device != null)
            {
                device.OnRawDataRead(new FileDataReadEventArgs(e.SysTime, e.Data, 0, e.Data.Length));
            }
        }

        /// <summary>
        /// List order is the order written to the file and the order the move operations change.
        /// </summary>
        private List<Device> devices;

        #region Load, OnLoad, Unload, OnUnload

        /// <summary>
        /// Gets the list of available device type options.
        /// </summary>
        /// <remarks>
        /// These options are not available until after the Device Controller has loaded and after the View
        /// has loaded.
        /// </remarks>
        public IEnumerable<string> AvailableDeviceOptions
        {
            get { return GetAvailableDeviceOptions(); }
        }

        /// <summary>
        /// Creates the device with the specified type name.
        /// </summary>
        /// <param name="typeName">The name of the device type to create.</param>
        /// <returns>The new <c>Device</c> object of the specified type, or <c>null</c> if the device could not be created.</returns>
        public Device CreateDevice(string typeName)
        {
            // A failed creation returns null instead of throwing. A created device is not yet in
            // the list; callers must pass it to AddDevice.
            try
            {
                return CreateDeviceFromName(typeName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("Failed to create device of type {0}: {1}", typeName, ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Adds the specified device.
        /// </summary>
        /// <param name="item">The new <c>Device</c> item to add.</param>
        public void AddDevice(Device item)
        {
            if (item == null) return;

            lock (syncLock)
            {
                devices.Add(item);
                // dataSource is created in Load, so AddDevice needs Load to have run.
                dataSource.AddChild(item.DataSource);
            }

            // Add the new device's alarms
            var alarmService = IoC.Get<ICommonAlarmService>(null);
            // The alarm service comes from the IoC container with a null key. Unlike OnLoaded,
            // there is no remote-monitor check here.
            item.AddAlarms(alarmService);
            
            // Load, and init the new device
            item.Load();
            item.OnLoaded();
            // Passes false, whereas the module-level LoadWorkspace passes true for every device.
            item.LoadWorkspace(false);

            // Record new devices when configured to
            if (Device.RecordOnCreation)
            {
                item.IoStrategy.IsRecordingEnabled = true;
            }

            // The device saves its own state, then the controller file is rewritten so it includes
            // the new entry.
            item.Save();
            SaveConfig();

            // Subscribing last means changes raised during this setup do not trigger
            // OnDeviceConfigurationChanged and its extra save.
            item.ConfigurationChanged += OnDeviceConfigurationChanged;
            NotifyDeviceAdded(item);
        }

        /// <summary>
        /// Removes the specified device.
        /// </summary>
        /// <param name="item">The <c>Device</c> item to remove.</param>
        public void RemoveDevice(Device item)
        {
            if (item == null) return;

            // Unsubscribed first so changes raised during teardown neither save nor raise
            // DeviceModified.
            item.ConfigurationChanged -= OnDeviceConfigurationChanged;
            lock (syncLock)
            {
                // The teardown below runs even if the device was not in the list.
                devices.Remove(item);
                dataSource.RemoveChild(item.DataSource);
            }

            // Remove the device's alarms
            item.Unload();
            item.OnUnloaded();
            var alarmService = IoC.Get<ICommonAlarmService>(null);
            item.RemoveAlarms(alarmService);
            item.UnloadWorkspace(false);

            // clean up the device before finalizing
            item.Dispose();

            // The device is already out of the list, so the rewritten file omits it.
            SaveConfig();
            item.NotifyRemoved();
            NotifyDeviceRemoved(item);
        }

        /// <summary>
        /// Occurs when the collection changed.
        /// </summary>
        public event EventHandler<DeviceCollectionChangedEventArgs> CollectionChanged;

        private void NotifyDeviceAdded(Device device)
        {
            // The delegate is copied to a local before the null check. Exceptions from handlers
            // are swallowed, but one throwing handler still stops the rest of the invocation list.
            var handlers = CollectionChanged;
            try
            {
                if (handlers != null)
                    handlers(this, new DeviceAddedEventArgs(device));
            }
            catch { }
        }

        private void NotifyDeviceRemoved(Device device)
        {
            var handlers = CollectionChanged;
            try
            {
                if (handlers != null)
                    handlers(this, new DeviceRemovedEventArgs(device));
            }
            catch { }
        }

        /// <summary>
        /// Not wrapped in try, so a handler exception reaches the MoveDeviceUp or MoveDeviceDown
        /// caller after the file has been saved.
        /// </summary>
        private void NotifyDeviceIndexChanged(Device device, int oldIndex, int newIndex)
        {
            var handlers = CollectionChanged;
            if (handlers != null)
                handlers(this, new DeviceIndexChangedEventArgs(device, oldIndex, newIndex));
        }

        #endregion

        #region Modify configuration

        internal void MoveDeviceUp(Device item)
        {
            if (CanMoveDeviceUp(item))
            {
                int old;
                int @new;
                lock (syncLock)
                {
                    old = devices.IndexOf(item);
                    devices.RemoveAt(old);
                    @new = old - 1;
                    devices.Insert(@new, item);
                }
                SaveConfig();
                NotifyDeviceIndexChanged(item, old, @new);
            }
        }

        internal bool CanMoveDeviceUp(Device item)
        {
            // IndexOf returns -1 for a device not in the list and 0 for the first one; both give
            // false.
            lock (syncLock) { return devices.IndexOf(item) > 0; }
        }

        internal void MoveDeviceDown(Device item)
        {
            // For example, with [A, B, C] and item A, old is 0, removing gives [B, C], and
            // inserting at 1 gives [B, A, C].
            if (CanMoveDeviceDown(item))
            {
                int old;
                int @new;
                lock (syncLock)
                {
                    old = devices.IndexOf(item);
                    devices.RemoveAt(old);
                    @new = old + 1;
                    devices.Insert(@new, item);
                }
                SaveConfig();
                NotifyDeviceIndexChanged(item, old, @new);
            }
        }

        internal bool CanMoveDeviceDown(Device item)
        {
            // For example, with [A, B, C], B gives 1 < 2, which is true, and C gives 2 < 2, which
            // is false. An empty list gives -1 < -1, which is false.
            lock (syncLock) { return devices.IndexOf(item) < (devices.Count - 1); }
        }

        #region Device Modified event
        /// <summary>
        /// This event is raised when the any device in the collection has been modified.
        /// </summary>
        public event EventHandler<EventArgs> DeviceModified;

        /// <summary>
        /// The sender is the device that changed, not the controller.
        /// </summary>
        private void NotifyDeviceModified(object sender, EventArgs e)
        {
            var handlers = DeviceModified;
            if (handlers != null)
                handlers(sender, e);
        }
        #endregion
        #endregion

        #endregion
        #endregion

        #region Load, OnLoad, Unload, OnUnload
        /// <summary>
        /// The aggregate observation source for all devices; it is created in Load and disposed in
        /// OnUnloaded.
        /// </summary>
        private ElleVo.NavViewCore.Observations.DataSource dataSource;

        public override void Load()
        {
            // Created before LoadConfig because the loop below attaches each loaded device's data
            // source to it.
            dataSource = ElleVo.NavViewCore.Observations.DataSourceFactory.Create(this);
            LoadConfig();
            foreach (var item in devices)
            {
                item.ConfigurationChanged += OnDeviceConfigurationChanged;
                item.Load();
                dataSource.AddChild(item.DataSource);
            }
            appConfig.Changed += OnApplicationConfigurationChanged;
            // Publishing stays off unless the application features include real-time IO;
            // OnApplicationConfigurationChanged keeps this in step later.
            dataSource.IsPublishingDisabled = !appConfig.AppFeatures.HasRealTimeIO;
            RealTimeObservationService.Instance.AddDataSource(dataSource);
        }

        public override void OnLoaded()
        {
            var alarmService = IoC.Get<ICommonAlarmService>(null);

            foreach (var item in devices)
            {
                item.OnLoaded();
                // On a remote monitor, devices are loaded without adding their alarms.
                if (!Common.Config.IsRemoteMonitor)
                {
                    item.AddAlarms(alarmService);
                }
            }

            // The lambda reads Devices when each report is built, so a report shows the list as it
            // is then.
            reportCreator = new NavViewReportCreator(() => new DevicesReport(Devices))
            {
                Name = "Devices Report",
                Description = "Project devices detail",
            };
            ControlServiceLocator.Instance.AddItem(typeof(Common.Interfaces.INavViewReportCreator), reportCreator);
            // Started here and stopped in Unload.
            SerialPortMonitor.Instance.Start();
        }

        public override void Unload()
        {
            // Remove devices' alarms
            var alarmService = IoC.Get<ICommonAlarmService>(null);

            foreach (var item in devices)
            {
                // The null check lets devices unload even when no alarm service is registered.
                if(alarmService != null) item.RemoveAlarms(alarmService);
                item.ConfigurationChanged -= OnDeviceConfigurationChanged;
                dataSource.RemoveChild(item.DataSource);

                // Unload the device                
                item.Unload();
            }

            ControlServiceLocator.Instance.RemoveItem(typeof(Common.Interfaces.INavViewReportCreator), reportCreator);
            SerialPortMonitor.Instance.Stop();
        }

        /// <summary>
        /// Raises a removed event for each device before disposing it, then clears the list. The
        /// data source is then removed from the observation service, disposed and set to null.
        /// </summary>
        public override void OnUnloaded()
        {
            appConfig.Changed -= OnApplicationConfigurationChanged;
            foreach (var item in devices)
            {
                // allow device to clean up (i.e. devices remove alarms)
                item.OnUnloaded();

                // Notify that device is unloaded
                NotifyDeviceRemoved(item);

                // clean up
                item.Dispose();
            }

            // Clear the device list
            devices.Clear();
            RealTimeObservationService.Instance.RemoveDataSource(dataSource);
            dataSource.Dispose();
            dataSource = null;
        }
        #endregion

        public override void LoadWorkspace()
        {
            foreach(var device in devices)
            {
                // true here, against false when a single device is added or removed.
                device.LoadWorkspace(true);
            }
        }

        public override void UnloadWorkspace()
        {
            foreach (var device in devices)
            {
                device.UnloadWorkspace(true);
            }
        }

        private void OnApplicationConfigurationChanged(object sender, EventArgs e)
        {
            // The setter is called only when the value changes, and any exception from it is
            // swallowed.
            var disabled = !appConfig.AppFeatures.HasRealTimeIO;
            if (disabled != dataSource.IsPublishingDisabled)
            {
                try
                {
                    dataSource.IsPublishingDisabled = disabled;
                }
                catch { }
            }
        }

        #region IModule
        /// <summary>
        /// Adds a Devices entry to the menu, the ribbon Configure group and the explorer, each only
        /// when that host is available. The menu and explorer lookups use First, which throws if no
        /// item has the expected Setup header or display name.
        /// </summary>
        public override void Initialize()
        {
            if (Menu != null)
            {
                Menu.First(x => x.Header == Framework.LocalizedResources.Strings.SetupMenu).Add(
                    new MenuItem("Devices", ViewDevices)
                    .WithUISymbol("~", "Webdings"));
            }

            if (Ribbon != null)
            {
                var devicesGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ConfigureGroup, 0);

                // Configure Devices button.
                var deviceImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/GenericDevice.png"));
                devicesGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label   = LocalizedResources.Strings.Devices,
                    Command = new DelegateResultCommand(ViewDevices, null),
                    SmallImageSource = deviceImage,
                    LargeImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/GenericDevice.png")),
                    ToolTipTitle = LocalizedResources.Strings.ConfigureDevicesToolTipTitle,
                    ToolTipDescription = LocalizedResources.Strings.ConfigureDevicesToolTipDescription,
                    ToolTipImageSource = deviceImage,
                    KeyTip = "D"
                });
            }

            if (Explorer != null)
            {
                Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup)
                    .Add(new DevicesExplorerItem(this));
            }
        }

        private DevicesViewModel CreateDevicesViewModel()
        {
            return new DevicesViewModel(this);
        }

        private IEnumerable<Caliburn.Micro.IResult> ViewDevices()
        {
            // Reuses an open devices tool in the active shell item so only one is shown; otherwise
            // a new view model is created.
            var devicesVM = Shell.ActiveItem.Tools.FirstOrDefault(i => i.GetType() == typeof(DevicesViewModel));
            if (devicesVM != null)
            {
                yield return Show.Tool(devicesVM);
            }
            else
            {
                yield return Show.Tool(CreateDevicesViewModel());
            }
        }

        /// <summary>
        /// Used to rebuild layout items: the devices view is handled here, and other types are
        /// offered to each device that implements ILayoutItemFactory in list order. The first
        /// non-null result wins, and null is returned when none answers.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if(type == typeof (DevicesViewModel))
            {
                return CreateDevicesViewModel();
            }
            return devices.OfType<ILayoutItemFactory>().Select(device => device.CreateLayoutItem(type, contentId)).FirstOrDefault(result => result != null);
        }

        #endregion

        #region RecordAllDevices
        public void RecordAllDevices(RawFileFormat fileFormat)
        {
            try
            {
                // Iterates the copied snapshot. An exception stops the loop, leaving devices that
                // were already handled with recording set.
                foreach (var device in Devices)
                {
                    // Enable every strategy on every device
                    foreach (var ioStrategy in device.IoStrategies)
                        ioStrategy.SetRawRecordingStrategy(fileFormat, true, false);
                }
            }
            catch (Exception ex)
            { System.Diagnostics.Trace.WriteLine("Error starting record devices " + ex.Message); }
        }
        #endregion
        /// <summary>
        /// Static process-wide settings shared by every instance.
        /// </summary>
        public static DeviceControlOptions DeviceControlOption = DeviceControlOptions.AllowAll;
        public static bool RecordDevicesByDefault = false;
        public static RawFileFormat DefaultRawFileFormat = RawFileFormat.Binary;

        /// <summary>
        /// Serves as this controller's Id and as the key passed to the change monitor when the
        /// configuration is saved.
        /// </summary>
        static Guid UniqueId = new Guid("BEE487A9-CF0B-4F93-AF4A-B1B5B94F1E65");
    }
}
