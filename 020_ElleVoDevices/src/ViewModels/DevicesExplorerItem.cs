/*
 * Keeps an explorer tree node whose children mirror the devices of a DeviceController, one
 * DeviceExplorerItem per device. Assigning DeviceController disposes the old children and unhooks
 * the old controller's CollectionChanged handler. It then builds children from the new
 * controller's current devices and listens for add and remove events to change single children.
 * The base node is given a factory that creates a DevicesViewModel for the same controller.
 * Dispose clears the controller first, so the children are released and the handler detached
 * before base disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElleVo.Modules.Explorer.Models;
using ElleVo.IODevice.Events;
using ElleVo.IODevice.ViewModels;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Devices.ViewModels
{
    class DevicesExplorerItem : ExplorerItem
    {
        public DevicesExplorerItem(DeviceController deviceController) : base(LocalizedResources.Strings.Devices, () => { return new DevicesViewModel(deviceController); })
        {
            DeviceController = deviceController;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.fa_desktop);
        }

        private DeviceController deviceController;
        public DeviceController DeviceController
        {
            get { return deviceController; }
            set
            {
                // Reassigning the same controller does nothing, so children are not rebuilt and
                // the handler is not attached twice.
                if (deviceController != value)
                {
                    if (deviceController != null)
                    {
                        ClearAllDevices();
                        deviceController.CollectionChanged -= OnDeviceCollectionChanged;
                    }
                    deviceController = value;
                    if (deviceController != null)
                    {
                        // Children are built from a list copy of the current devices before the
                        // handler is attached.
                        AddAllDevices(deviceController.Devices.ToList());
                        deviceController.CollectionChanged += OnDeviceCollectionChanged;
                    }
                }
            }
        }

        private void AddAllDevices(IList<ElleVo.IODevice.Device> devices)
        {
            foreach (ElleVo.IODevice.Device device in devices)
                AddDevice(device);
        }

        private void ClearAllDevices()
        {
            foreach (TreeViewItemBase item in Children)
            {
                // Selection is cleared before disposal so no disposed child stays selected.
                if (item.IsSelected)
                    item.IsSelected = false;
                item.Dispose();
            }
            Children.Clear();
        }

        private void AddDevice(ElleVo.IODevice.Device device)
        {
            Children.Add(new DeviceExplorerItem(device));
        }

        private void RemoveDevice(ElleVo.IODevice.Device device)
        {
            // Only DeviceExplorerItem children are searched, matched to the removed device by
            // reference; if none matches, the children stay unchanged.
            IEnumerable<TreeViewItemBase> items = Children.Where(s => s is DeviceExplorerItem);
            if (items.Count() > 0)
            {
                TreeViewItemBase item = items.Where(s => ((DeviceExplorerItem)s).Device == device).FirstOrDefault();
                if (item != null)
                {
                    item.Dispose();
                    Children.Remove(item);
                }                
            }
        }

        private void OnDeviceCollectionChanged(object sender, ElleVo.IODevice.Events.DeviceCollectionChangedEventArgs e)
        {
            // Events other than add and remove fall through and leave the children unchanged.
            if (e is DeviceAddedEventArgs)
                AddDevice(e.Device);
            else if (e is DeviceRemovedEventArgs)
                RemoveDevice(e.Device);            
        }

        public override void Dispose()
        {
            // Setting null runs the setter's teardown: children are deselected, disposed and
            // cleared, and the event handler is removed.
            DeviceController = null;
            base.Dispose();
        }
    }

}
