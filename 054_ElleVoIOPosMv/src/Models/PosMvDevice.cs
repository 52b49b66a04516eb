/*
 * Runs a POS MV device: it receives UDP packets, checks them, routes each by group ID and keeps a
 * dashboard button on the ribbon. Factory is the exported entry point that builds a PosMvDevice
 * with its own logger. The constructor sets up a UDP receiver on port 5602 and creates one decode
 * strategy per group. It attaches the data sources of groups 1, 111, 2, 3, 102 and 103 under the
 * device's DataSource. HandleReceivedDeviceData wraps each buffer as a Packet and can check its
 * checksum, then decodes it, hands group 2 bytes to the group 1 strategy, or raises
 * OnStatusMessage. UpdateConfig applies a new config by reloading the device.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Services;
using ElleVo.Framework.Results;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.PosMv.Events;
using ElleVo.IO.PosMv.Models;
using ElleVo.IO.PosMv.ViewModels;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.fa;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{
    [DeviceMetadata(typeof(PosMvDevice), "PosMv")]
    [Export(typeof(IDeviceFactory))]
    public class Factory : IDeviceFactory
    {
        private IShell _shell;
        private ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public Factory(IShell shell, ILoggerFactory loggerFactory)
        {
            _shell = shell;
            _loggerFactory = loggerFactory;
        }
        public IODevice.Device CreateDevice(Guid id) => new PosMvDevice(id, _shell, _loggerFactory.CreateLogger<PosMvDevice>());
    }
    internal class PosMvDevice : Device, IHaveConfig, IUniqueName
    {
        private IShell _shell;
        private ILogger<PosMvDevice> _logger;

        public PosMvDevice(Guid id, IShell shell, ILogger<PosMvDevice> logger) : base(id)
        {
            _shell = shell;
            _logger = logger;

            Name = "POS MV";
            Config = new Config();
            
            // Tells DecodeStatus to expect a decoded packet about once a second.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(1);

            var port = 5602;

            IoStrategy = CreateIoStrategy("POS MV", port);
            
            // Each strategy whose data source is added here appears under the device's DataSource.
            // The strategies from group 7 onward are created without being attached.
            Group1DecodeStrategy = new Group1DecodeStrategy(this, logger);
            DataSource.AddChild(Group1DecodeStrategy.DataSource);
            
            Group111DecodeStrategy = new Group111DecodeStrategy(this);
            DataSource.AddChild(Group111DecodeStrategy.DataSource);
            
            Group2DecodeStrategy = new Group2DecodeStrategy(this);
            DataSource.AddChild(Group2DecodeStrategy.DataSource);
            
            Group3DecodeStrategy = new Group3DecodeStrategy(this, logger);
            DataSource.AddChild(Group3DecodeStrategy.DataSource);
            
            Group102DecodeStrategy = new Group102103DecodeStrategy(this, 102);
            DataSource.AddChild(Group102DecodeStrategy.DataSource);
            
            Group103DecodeStrategy = new Group102103DecodeStrategy(this, 103);
            DataSource.AddChild(Group103DecodeStrategy.DataSource);
            
            Group7DecodeStrategy = new Group7DecodeStrategy(this, logger);
            Group10DecodeStrategy = new Group10DecodeStrategy(this, logger);
            Group29DecodeStrategy = new Group29DecodeStrategy(this, logger);
            Group20DecodeStrategy = new Group20DecodeStrategy(this, logger);            
            Group113DecodeStrategy = new Group113DecodeStrategy(this, logger);
        }

        public Config Config { get; private set; }
      
        /// <summary>
        /// Listens on every local address at the given port and frames the stream with
        /// UdpDataTransport. It passes Xtf as the raw file format. The strategy id is made from the
        /// device Id and the name with GuidUtility.Create.
        /// </summary>
        private IoStrategy CreateIoStrategy(string name, int port)
        {
            return new IoStrategy(GuidUtility.Create(Id, name), () => Name + '-' + name,
                () => new UdpIOChannel(new System.Net.IPEndPoint(System.Net.IPAddress.Any, port)),
                (io) => new UdpDataTransport(io.StreamResource), RawFileFormat.Xtf);
        }
        /// <summary>
        /// Appends the config under a child element named "Config" and returns the same element;
        /// ConfigFromXElement reads that child back.
        /// </summary>
        public override System.Xml.Linq.XElement ConfigToXElement(XElement config)
        {
            config.Add(Config.ToXElement("Config"));
            return config;
        }
         
        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
                return;

            // Any parse error is swallowed, and the method returns normally.
            try
            {
                Config.FromXElement(element.Element("Config"));
            }
            catch (Exception)
            {
            }
        }

        public override void Load()
        {
            ApplyConfig();

            base.Load();
        }

        /// <summary>
        /// Ignores null or an equal config. Otherwise it stores a new Config built from the
        /// argument, restarts the device and raises the change notification.
        /// </summary>
        public void UpdateConfig(Config config)
        {
            if (config == null)
                return;

            if (Config.Equals(config))
                return;

            Config = new Config(config);
            
            // The unload and load cycle restarts the device under the new Config, with the
            // unloaded and loaded notifications raised around it.
            Unload();
            OnUnloaded();

            Load();

            OnLoaded();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            
        }

        public override DeviceViewModel CreateViewModel() => new MainViewModel(this);

        public override IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                yield return IoStrategy;
            }
        }

        public override ResourceDictionary? Resources { get => null; }

        private Group1DecodeStrategy Group1DecodeStrategy {get; set; }
        private Group111DecodeStrategy Group111DecodeStrategy {get; set; }
        private Group2DecodeStrategy Group2DecodeStrategy { get; set; }
        private Group3DecodeStrategy Group3DecodeStrategy { get; set; }
        private Group102103DecodeStrategy Group102DecodeStrategy { get; set; }
        private Group102103DecodeStrategy Group103DecodeStrategy { get; set; }
        private Group7DecodeStrategy Group7DecodeStrategy { get; set; }
        private Group10DecodeStrategy Group10DecodeStrategy { get; set; }
        private Group20DecodeStrategy Group20DecodeStrategy { get; set; }
        private Group29DecodeStrategy Group29DecodeStrategy { get; set; }
        private Group113DecodeStrategy Group113DecodeStrategy { get; set; }

        /// <summary>
        /// Raised with the raw bytes of groups 3, 7, 10 and 29, which HandleReceivedDeviceData
        /// passes on without decoding.
        /// </summary>
        public event EventHandler<GroupEventArgs>? OnStatusMessage;
        /// <summary>
        /// The byte array becomes GroupEventArgs through its implicit conversion. Handlers run
        /// synchronously on the receive path.
        /// </summary>
        private void NotifyStatusMessage(byte[] payload) => OnStatusMessage?.Invoke(this, payload);
          
        private static short Sum(ReadOnlySpan<byte> data)
        {
            short sum = 0;
            for (int i = 0; i < data.Length; i+=2)
            {
                if (i + 1 < data.Length)
                    sum += System.Buffers.Binary.BinaryPrimitives.ReadInt16LittleEndian(data.Slice(i));
                else
                    sum += data[i];
            }

            return sum;
        }
        
        private static bool IsValidChecksum(ReadOnlySpan<byte> data) => Sum(data) == 0;
        
        /// <summary>
        /// Every exception is counted in DecodeStatus.Exceptions and logged, so one bad packet does
        /// not stop later ones from being processed.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var span = e.Data.AsSpan();
                // Packet wraps the span without copying, so its GroupID and checksum come from
                // this same buffer.
                var packet = new Packet(span);

                // With checksum checking on, a packet whose 16-bit word sum is not zero is dropped
                // without being counted anywhere.
                if (Config.UseChecksum && !packet.IsValidChecksum())
                {
                    return;
                }

                // Only branches that actually decode set this flag. Forwarded status groups and
                // stored group 2 data are not counted as sentences.
                bool decoded = false;
                switch (packet.GroupID)
                {
                    case 1:
                        decoded = Group1DecodeStrategy.Decode(e.SysTime, packet);
                        break;
                    case 2:
                        // Group 2 bytes go to the group 1 strategy instead of being decoded here.
                        Group1DecodeStrategy.SetGroup2Data(e.Data);
                        break;
                    case 3:
                        // Status groups are forwarded as raw bytes to the OnStatusMessage
                        // subscribers.
                        NotifyStatusMessage(e.Data);
                        break;
                    case 7:
                        NotifyStatusMessage(e.Data);
                        break;
                    case 10:
                        NotifyStatusMessage(e.Data);
                        break;
                    case 20:
                        decoded = Group20DecodeStrategy.Decode(e.SysTime, span);
                        break;
                    case 29:
                        NotifyStatusMessage(e.Data);
                        break;
                    case 111:
                        decoded = Group111DecodeStrategy.Decode(e.SysTime, span);
                        break;
                    case 102:
                        decoded = Group102DecodeStrategy.Decode(e.SysTime, span);
                        break;
                    case 103:
                        decoded = Group103DecodeStrategy.Decode(e.SysTime, span);
                        break;
                    case 113:
                        decoded = Group113DecodeStrategy.Decode(e.SysTime, span);
                        break;
                    default:

                        break;
                }

                if (decoded)
                {
                    // A successful decode raises the sentence count, records when it happened and
                    // calls PetTheDog on DecodeStatus.
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = e.SysTime;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception exception)
            {
                DecodeStatus.Exceptions++;
                _logger.LogError(exception, "Error processing posmv data");
            }
        }
        /// <summary>
        /// Writes through the UDP IO strategy and reports any failure as false instead of throwing.
        /// </summary>
        private bool SendMessage(byte[] buffer, int offset, int count)
        {

            try
            {
                IoStrategy.WriteData(buffer, offset, count, false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override void LoadWorkspace(bool loadingProject)
        {
            if (_shell == null)
                return;

            LoadUI(_shell.Ribbon);
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            if (_shell == null)
                return;

            UnloadUI(_shell.Ribbon);
        }
        private GroupData _viewWindowsGroup;
        private ButtonData _dashboardButton;
        /// <summary>
        /// Adds a dashboard button to the View/Windows ribbon group. It also subscribes to
        /// ConfigurationChanged so the button label follows the device Name. UnloadUI uses the
        /// fields set here, so it must come after this call.
        /// </summary>
        public void LoadUI(IRibbon ribbon)
        {
            _viewWindowsGroup = ribbon.FindOrCreateGroup(Strings.View, Strings.Windows, 0);

            var bitmap = ImageAwesome.CreateImageSource(FontAwesomeIcon.AddressCard,
                System.Windows.Media.Brushes.Black, 16);
            
            _dashboardButton = new ButtonData()
            {
                Label = Name,
                Command = new DelegateResultCommand(AddDashboardView),
                SmallImageSource = bitmap,
                LargeImageSource = bitmap,
                ToolTipTitle = Name + " Dashboard",
                Id = Id + "Dashboard",
            };

            _viewWindowsGroup.Add(_dashboardButton);
            ConfigurationChanged += OnConfigurationChanged;
        }
        
        /// <summary>
        /// Unsubscribes first, then removes the same button instance that LoadUI added.
        /// </summary>
        public void UnloadUI(IRibbon ribbon)
        {
            ConfigurationChanged -= OnConfigurationChanged;
            _viewWindowsGroup.Remove(_dashboardButton);
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            if (_dashboardButton != null)
            {
                _dashboardButton.Label = this.Name;
                _dashboardButton.ToolTipTitle = Name + " Dashboard";
            }
        }

        /// <summary>
        /// Yields a Show.Tool result that opens the dashboard tool and binds its view model to this
        /// device.
        /// </summary>
        private IEnumerable<IResult> AddDashboardView()
        {
            yield return Show.Tool<DashboardViewModel>(null, vm =>
            {
                vm.WithDevice(this);
            });
        }
    }
}
