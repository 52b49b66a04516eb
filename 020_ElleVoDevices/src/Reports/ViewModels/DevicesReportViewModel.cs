/*
 * Builds report data for a set of devices. Each CreateReport call adds one DevicesReportData to
 * the view model's observable collection. That entry holds a title, a timestamp line and one
 * DeviceReportData per device. Each DeviceReportData flattens the device's name, type, recording
 * flag, status and channel details into display strings. OffsetReportData and OffsetReportItem are
 * plain property holders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElleVo.IODevice;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO;

namespace ElleVo.Devices.Reports.ViewModels
{
    public class DevicesReportViewModel : ViewModelBase
    {
        // Constructors
        public DevicesReportViewModel()
        {
            // This constructor leaves Data empty until CreateReport is called.
            Data = new ObservableCollection<DevicesReportData>();
        }

        public DevicesReportViewModel(IEnumerable<Device> devices)
        {
            Data = new ObservableCollection<DevicesReportData>();
            // Data must exist before this call, because CreateReport appends to it.
            CreateReport(devices);
        }

        // Properties
        public ObservableCollection<DevicesReportData> Data { get; set; }

        // Methods
        /// <summary>
        /// Method to Create a Report Data View Model.
        /// </summary>
        public void CreateReport(IEnumerable<Device> devices)
        {
            // The "g" format uses the current culture's short date and short time pattern.
            var reportData = new DevicesReportData(devices)
            {
                CreatedDateTime = $"Report Generated at {DateTime.Now.ToString("g")}",
                ReportTitle = "Devices Report"
            };

            // Each call appends, so calling it twice gives two report entries.
            Data.Add(reportData);
        }

    }

    public class DevicesReportData
    {
                
        // Constructors
        public DevicesReportData(IEnumerable<Device> devices)
        {
            // Initialize Collection
            DeviceReportDataList = new Collection<DeviceReportData>();

            // Create the Report Data Objects
            foreach (var device in devices)
            {
                // Devices are processed in enumeration order, and each one adds one entry.
                var deviceData = new DeviceReportData(device);
                if (deviceData != null)
                    DeviceReportDataList.Add(deviceData);
            }
        }
        
        // Properties
        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }
        public Collection<DeviceReportData> DeviceReportDataList { get; set; }
    }

    public class DeviceReportData
    {
        // Constructors
        public DeviceReportData(Device device)
        {
            // Set Name & Type Strings
            Name = device.Name;
            Type = device.TypeName;

            // Device Recording
            IsRecording = device.IoStrategy.IsRecordingEnabled ? "Yes" : "No";

            // Device Status
            Status = device.ValidityStatus.ToString();

            // Channel Information
            IOChannel channel = device.IoStrategy.IOChannel;
            // With no channel, IsCommsOpen and IOConfigString stay null.
            if (channel != null)
            {
                // The values are turned into words such as "Open" or "Yes" so the report can show
                // them directly.
                IsCommsOpen = channel.IsOpen ? "Open" : "Closed";
                IOConfigString = channel.ConfigString;
            }
        }
               
        // Properties

        public string Name { get; set; }
        public string Type { get; set; }
        public string IsRecording { get; set; }
        public string IsCommsOpen { get; set; }
        public string Status { get; set; }
        public string IOConfigString { get; set; }
       
    }

    public class OffsetReportData
    {
        /// <summary>
        /// Nothing in this class creates the collection, so callers must assign it before use.
        /// </summary>
        public Collection<OffsetReportItem> OffsetReportItems { get; set; }
    }

    public class OffsetReportItem
    {
        public string Name { get; set; }
        public string Offsets { get; set; }
    }

}
