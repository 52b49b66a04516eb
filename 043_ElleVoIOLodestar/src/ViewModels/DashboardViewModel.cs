/*
 * Presents a dockable status dashboard for one Lodestar device taken from the device service.
 * Assigning the Lodestar property removes the previous device's event subscription and closes its
 * child status view models, then builds five new children bound to the device's LodestarSystem and
 * keeps the title in step with configuration changes. SaveState and LoadState persist the
 * selection as the device Id, which is looked up again in the service's device list. OnInitialize
 * calls Start(1000) on the periodic base, UpdateData asks each child to refresh, and ConfigCommand
 * opens a modal configuration dialog for the current device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IODevice;

#pragma warning disable CS0067

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The NonShared policy makes MEF build a separate instance for each import, so each dashboard
    /// can hold its own device.
    /// </summary>
    [Export(typeof(DashboardViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    sealed class DashboardViewModel : DispatchPeriodicTool
    {
        private readonly IDeviceService deviceService;
        private Lodestar lodestar;
        private RelayCommand configCommand;

        [ImportingConstructor]
        public DashboardViewModel(IDeviceService deviceService)
        {
            this.deviceService = deviceService;
        }

        /// <summary>
        /// Only the device Id is written; with no device the element is empty and a later LoadState
        /// leaves the selection untouched.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            var element = new XElement(name);

            if (Lodestar != null)
            {
                element.Add(new XElement("LodestarId", Lodestar.Id));
            }

            return element;
        }

        public override void LoadState(XElement element)
        {
            if (element == null)
                return;

            // The explicit Guid? conversion yields null when the LodestarId child is absent and
            // throws FormatException when its text is not a Guid.
            var lodestarId = (Guid?)element.Element("LodestarId");
            if (lodestarId != null)
            {
                // If no device of type Lodestar has this Id, FirstOrDefault returns null and the
                // setter drops any current device.
                Lodestar = deviceService.Devices.OfType<Lodestar>().FirstOrDefault(i => i.Id == lodestarId);
            }
        }

        public override PaneLocation PreferredLocation => PaneLocation.Right;

        public override double PreferredWidth => 400;

        public override double PreferredHeight => 800;

        /// <summary>
        /// The old device is unsubscribed and its children closed before the field changes, so no
        /// handler or child keeps working on a replaced device. Assigning the same device again
        /// still rebuilds all children; assigning null leaves DisplayName as it was.
        /// </summary>
        public Lodestar Lodestar
        {
            get => lodestar;
            set
            {
                if (lodestar != null)
                {
                    lodestar.ConfigurationChanged -= OnConfigurationChanged;
                    // Passing true closes the children, which for DvlObservationStatusViewModel
                    // also removes its status event handler.
                    CleanupChildItems(true);
                }

                lodestar = value;

                if (lodestar != null)
                {
                    InitializeChildItems();
                    lodestar.ConfigurationChanged += OnConfigurationChanged;
                    DisplayName = GetDisplayName();
                }
            }
        }


        public TimeSystemStatusViewModel TimeSystemStatusViewModel { get; private set; }
        public NavigationStatusViewModel NavigationStatusViewModel { get; private set; }
        public PositionObservationStatusViewModel PositionObservationStatusViewModel { get; private set; }
        public DvlObservationStatusViewModel DvlObservationStatusViewModel { get; private set; }
        public PressureDepthObservationStatusViewModel PressureDepthObservationStatusViewModel { get; private set; }

        /// <summary>
        /// Both log properties read through the lodestar field directly, so they require a device
        /// to be assigned.
        /// </summary>
        public Common.Collections.ObservableLinkedList<Models.LogItem> LogItems => lodestar.LodestarSystem.LodestarAiding.LogItems;

        public Common.Collections.ObservableLinkedList<Models.LogItem> CommandLogItems => lodestar.LogItems;

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            DisplayName = GetDisplayName();
        }

        private string GetDisplayName()
        {
            // With no device the null-conditional yields null and the title becomes "Lodestar
            // Control " with a trailing space.
            return "Lodestar Control " + lodestar?.Name;
        }

        protected override void OnInitialize()
        {
            DisplayName = GetDisplayName();
            Start(1000);
        }

        protected override void OnDeactivate(bool close)
        {
            // The close flag is forwarded, so a plain deactivation leaves the children subscribed
            // and only a real close detaches them.
            CleanupChildItems(close);

            base.OnDeactivate(close);
        }

        private void InitializeChildItems()
        {
            if (lodestar is null) return;

            TimeSystemStatusViewModel = new TimeSystemStatusViewModel(lodestar.LodestarSystem);
            TimeSystemStatusViewModel.TryActivate();

            PositionObservationStatusViewModel = new PositionObservationStatusViewModel(lodestar.LodestarSystem);
            PositionObservationStatusViewModel.TryActivate();

            DvlObservationStatusViewModel = new DvlObservationStatusViewModel(lodestar.LodestarSystem);
            DvlObservationStatusViewModel.TryActivate();

            PressureDepthObservationStatusViewModel = new PressureDepthObservationStatusViewModel(lodestar.LodestarSystem);
            PressureDepthObservationStatusViewModel.TryActivate();

            NavigationStatusViewModel = new NavigationStatusViewModel(lodestar.LodestarSystem);
            NavigationStatusViewModel.TryActivate();
        }

        private void CleanupChildItems(bool close)
        {
            NavigationStatusViewModel?.TryDeactivate(close);
            TimeSystemStatusViewModel?.TryDeactivate(close);
            PositionObservationStatusViewModel?.TryDeactivate(close);
            DvlObservationStatusViewModel?.TryDeactivate(close);
            PressureDepthObservationStatusViewModel?.TryDeactivate(close);
        }

        protected override void UpdateData()
        {
            // Until a device has been assigned the children are null and the cycle does nothing.
            if (TimeSystemStatusViewModel is null ||
                PositionObservationStatusViewModel is null ||
                DvlObservationStatusViewModel is null ||
                NavigationStatusViewModel is null)
            {
                return;
            }

            // An exception from one child stops the remaining updates for this cycle and is
            // discarded, so the next cycle tries all of them again.
            try
            {
                TimeSystemStatusViewModel.Update();
                PositionObservationStatusViewModel.Update();
                DvlObservationStatusViewModel.Update();
                PressureDepthObservationStatusViewModel.Update();
                NavigationStatusViewModel.Update();
            }
            catch (Exception)
            {
            }
        }

        public ICommand ConfigCommand
        {
            get
            {
                if (configCommand == null)
                    configCommand = new RelayCommand(param => Config(), param => CanConfig());
                return configCommand;
            }
        }

        private void Config()
        {
            if (lodestar is null) return;
            var configureLodestarViewModel = new ConfigureLodestarViewModel(lodestar, DialogButtons.OkCancel);
            // Shown as a fixed-size tool window sized to its content and kept out of the taskbar.
            DialogHelper.ShowDialog(configureLodestarViewModel, null,
                          new System.Collections.Generic.Dictionary<string, object>
                          {
                  {"WindowStyle", WindowStyle.ToolWindow },
                  {"ShowInTaskbar", false },
                  {"ResizeMode", ResizeMode.NoResize },
                  {"SizeToContent", SizeToContent.WidthAndHeight  }
                });
        }

        /// <summary>
        /// Always true, so the command stays enabled; Config returns early instead when no device
        /// is set.
        /// </summary>
        public bool CanConfig()=> true;
    }
}
