using System;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// <see cref="ExplorerItem"/> for use with a <see cref="Device"/>.
    /// </summary>
    public class DeviceExplorerItem : ExplorerItem
    {
        private Device device;

        /// <summary>
        /// The status panel factory captures this device, so every panel it opens shows that
        /// device.
        /// </summary>
        public DeviceExplorerItem(Device device) : base(device.Name, () => new DeviceStatusViewModel() { Device = device }, null)
        {
            Device = device;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Device);
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public Device Device
        {
            get => device;
            set
            {
                if (device != value)
                {
                    if (device != null)
                    {
                        device.ConfigurationChanged -= OnDeviceConfigurationChanged;
                    }
                    device = value;
                    if (device != null)
                    {
                        device.ConfigurationChanged += OnDeviceConfigurationChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Called when device configuration is changed.
        /// </summary>
        private void OnDeviceConfigurationChanged(object sender, EventArgs e)
        {
            // Only the name is copied from the device, and only when it differs, so an unchanged
            // name raises no display-name notice.
            if (sender is Device && DisplayName != (sender as Device).Name)
                DisplayName = (sender as Device).Name;
        }

        /// <summary>
        /// Releases all resources used by the <see cref="DeviceExplorerItem"/> class.
        /// </summary>
        public override void Dispose()
        {
            // Clearing the device removes the event handler, so the device no longer holds a
            // reference to this item.
            Device = null;
            base.Dispose();
        }
    }

}
