/*
 * Runs a device that exchanges JSON messages with a Fusion 2 system over a serial channel. The
 * constructor builds the IO strategy and pairs a Fusion2Json protocol object with a FusionSystem
 * that holds the vehicles and solutions. Each protocol object has a reference to the other.
 * Received bytes are unwrapped by the active JSON transport and passed to the protocol, and
 * SendMessage wraps outgoing JSON the same way. OnLoaded starts the protocol and then the system,
 * Unload stops them in reverse order, and loading the workspace adds a ribbon button that opens or
 * focuses this device's dashboard.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.IO.Ixmebex.Fusion2.Views;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary;
using ElleVo.ResourceLibrary.Fonts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElleVo.Framework.Results;
using ElleVo.IO.Ixmebex.Fusion2.ViewModels;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Services;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    class Fusion2Client : Device, IFusion2Client, ILayoutItemFactory, IHaveUI
    {
        private readonly IFusion2ProtocolImpl fusion2ProtocolImpl;

        public Fusion2Client(Guid id) : base(id)
        {
            Name = "Fusion2 Client";

            // The name is passed as a delegate, so the IO strategy always sees the current Name.
            // Transports are built by CreateStreamDataTransport, which reads the system config
            // when it is called.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), CreateStreamDataTransport, RawFileFormat.JSON);

            // The protocol is created before the FusionSystem exists, because the system takes it
            // as a constructor argument. Its FusionSystem property is set further down to close
            // the loop.
            var protocolImpl = new Fusion2Json(this);
            FusionSystem = new FusionSystem(GuidUtility.Create(id, "FusionSystem"), protocolImpl);
            // Any change in the system, such as a new config or a completed download, is raised as
            // a configuration change of the device.
            FusionSystem.Changed += (sender, args) =>
            {
                NotifyConfigurationChanged();
            };

            // Putting the system's data source under the device's data source makes vehicle and
            // solution observations appear beneath this device.
            DataSource.AddChild(FusionSystem.DataSource);

            protocolImpl.FusionSystem = FusionSystem;
            fusion2ProtocolImpl = protocolImpl;
        }

        internal IFusionSystem FusionSystem { get; }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(FusionSystem.ToXElement("FusionSystem"));
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config != null)
            {
                // If the FusionSystem element is missing, a null is passed, and
                // FusionSystem.FromXElement returns without changing anything.
                FusionSystem.FromXElement(config.Element("FusionSystem"));
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // The protocol is initialised first because FusionSystem.Init starts the periodic
            // download, and that download calls into the protocol.
            fusion2ProtocolImpl.Init();
            FusionSystem.Init();
        }

        public override void Unload()
        {
            // The periodic loop is stopped before the protocol is cleaned up, so no download pass
            // is left running against a protocol that has been shut down.
            FusionSystem.Cleanup();
            fusion2ProtocolImpl.Cleanup();
            base.Unload();
        }

        private StreamDataTransport CreateStreamDataTransport(IOChannel ioChannel)
        {
            // GetFusionSystemConfig returns a copy. The framing is fixed when the transport is
            // built, so changing UseStxEtxEncoding only affects transports created afterwards.
            var fusionConfig = FusionSystem.GetFusionSystemConfig();
            if (fusionConfig.UseStxEtxEncoding)
            {
                return new StxEtxJsonDataTransport(ioChannel.StreamResource);
            }
            // Without STX/ETX framing, messages are taken from a stream of back-to-back JSON
            // objects.
            return new ConcatenatedJsonDataTransport(ioChannel.StreamResource, 2048);
        }

        /// <summary>
        /// Data is decoded only when the current transport is a JSON transport; otherwise it is
        /// dropped without being counted. Any exception from decoding or processing is counted in
        /// DecodeStatus.Exceptions and swallowed, so one bad message does not stop reception.
        /// Sentences, the last decode time and the watchdog are updated only after a message is
        /// processed successfully.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                if (IoStrategy.DataTransport is IJsonDataTransport jsonDataTransport)
                {
                    var jsonString = jsonDataTransport.FromWireFormat(e.Data, e.Offset, e.Count);
                    fusion2ProtocolImpl.ProcessMessage(jsonString);
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = e.SysTime;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;

            }
        }

        /// <summary>
        /// If the current transport is not a JSON transport, the message is dropped without an
        /// error.
        /// </summary>
        public void SendMessage(string json)
        {
            if (!(IoStrategy.DataTransport is IJsonDataTransport jsonDataTransport))
            {
                return;
            }
            var bytes = jsonDataTransport.ToWireFormat(json);
            IoStrategy.WriteData(bytes, 0, bytes.Length, false);
        }

        /// <summary>
        /// The field is static, so every Fusion2Client shares one lazily created, empty dictionary.
        /// </summary>
        private static ResourceDictionary resources;
        public override ResourceDictionary Resources => resources ?? (resources = new ResourceDictionary());

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public override void LoadWorkspace(bool loadingProject)
        {
            LoadUI(IoC.Get<IRibbon>());
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            UnloadUI(IoC.Get<IRibbon>());
        }

        private GroupData viewWindowsGroup;
        private ButtonData dashboardButton;

        #region Dashboard

        /// <summary>
        /// Used as the button's command. It first looks among the shell's tools for a dashboard
        /// bound to this device's Id and shows that one, so repeated clicks do not open duplicates.
        /// Only when none is found does it create a new dashboard.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IResult> AddDashboardView()
        {
            // ReSharper disable once PossibleMultipleEnumeration
            var view = IoC.Get<IShell>().ActiveItem.Tools.OfType<DashboardViewModel>().FirstOrDefault(i => i.DeviceId == Id);
            if (view != null)
            {
                yield return Show.Tool<DashboardViewModel>(view);
            }
            else
            {
                // ReSharper disable once PossibleMultipleEnumeration
                yield return Show.Tool(new DashboardViewModel { Fusion2Client = this });
            }
        }
        #endregion

        #region LayoutItem Management

        /// <summary>
        /// Called when the saved layout is restored. Only dashboard items are recreated, bound to
        /// this device; any other type gets null.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(DashboardViewModel)) return new DashboardViewModel { Fusion2Client = this };
            return null;
        }

        #endregion

        public void LoadUI(IRibbon ribbon)
        {
            // Reuses the shared View/Windows group, so every device's button ends up in the same
            // group.
            viewWindowsGroup = ribbon.FindOrCreateGroup(Strings.View, Strings.Windows, 0);

            // The button Id combines the device Id with "Dashboard", so each device's button is
            // distinct.
            dashboardButton = new ButtonData
            {
                Label = Name,
                Command = new DelegateResultCommand(AddDashboardView),
                SmallImageSource = new IconRotate3Axes().GetImageSource(),
                LargeImageSource = new IconRotate3Axes().GetImageSource(),
                ToolTipTitle = "Fusion 2 Dashboard",
                ToolTipImageSource = new IconGraph().GetImageSource(),
                Id = Id + "Dashboard",
            };

            viewWindowsGroup.Add(dashboardButton);

            // UnloadUI removes this subscription again. Calling LoadUI twice without UnloadUI
            // would add a second button and a second handler.
            ConfigurationChanged += OnConfigurationChanged;
        }

        public void UnloadUI(IRibbon ribbon)
        {
            ConfigurationChanged -= OnConfigurationChanged;

            // Relies on LoadUI having run first, since LoadUI sets viewWindowsGroup and
            // dashboardButton.
            viewWindowsGroup.Remove(dashboardButton);
        }

        /// <summary>
        /// Keeps the ribbon label in step with the device Name after a configuration change.
        /// </summary>
        void OnConfigurationChanged(object sender, EventArgs e)
        {
            if (null != dashboardButton)
            {
                dashboardButton.Label = Name;
            }
        }
    }
}
