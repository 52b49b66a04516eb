/*
 * Builds an explorer entry for devices with a fixed display name, priority 5 and a 16×16 device
 * icon. Its content is a DevicesView whose data context is a new DevicesViewModel over the same
 * controller. The constructor also subscribes to the controller's CollectionChanged event.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ElleVo.Devices.Views;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.Events;

namespace ElleVo.Devices.ViewModels
{
    class DevicesExplorerItemViewModel : ExplorerItemViewModel
    {
        private readonly DeviceController deviceController;

        public DevicesExplorerItemViewModel(DeviceController deviceController)
        {
            DisplayName = "Devices";
            Priority = 5;
            ImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/GenericDevice.png"));
            this.deviceController = deviceController;
            this.deviceController.CollectionChanged += OnCollectionChanged;
            Content = new DevicesView()
            {
                DataContext = new DevicesViewModel(deviceController),
            };
        }

        private void OnCollectionChanged(object sender, DeviceCollectionChangedEventArgs e)
        {
        }
    }
}
