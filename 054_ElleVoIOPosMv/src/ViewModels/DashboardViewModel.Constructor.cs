using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Channels;
using System.Windows.Threading;
using ElleVo.IO.PosMv.Models;
using ElleVo.IODevice;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.ViewModels
{
    internal sealed partial class DashboardViewModel
    {
        /// <summary>
        /// Builds the display rows once, with "--" until their group arrives, and a clear manager
        /// per displayed group (3, 7, 10, 29) that the one-second timer checks for stale data.
        /// </summary>
        [ImportingConstructor]
        public DashboardViewModel(IDeviceService deviceService, ILoggerFactory loggerFactory)
        {
            _deviceService = deviceService;
            _logger = loggerFactory.CreateLogger<DashboardViewModel>();
            // One reader (ExecuteAsync) and one writer (the device's status event).
            _messageChannel = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true, SingleWriter = true });

            DashboardMainTabViewModel = new DashboardMainTabViewModel();

            timeSynchronizationStatusItem = new TimeSynchronizationStatusItem();
            // Starts the time sync row in its cleared state, matching the "--" placeholders of the
            // other rows.
            timeSynchronizationStatusItem.Clear();
            GeneralStatusItems = new ObservableCollection<StatusItem> { timeSynchronizationStatusItem };

            generalStatusADisplayItem = new DisplayItem { Title = Group10.GeneralStatusAName, Tooltip = Group10.GeneralStatusADescription, Data = "--" };
            generalStatusBDisplayItem = new DisplayItem { Title = Group10.GeneralStatusBName, Tooltip = Group10.GeneralStatusBDescription, Data = "--" };
            generalStatusCDisplayItem = new DisplayItem { Title = Group10.GeneralStatusCName, Tooltip = Group10.GeneralStatusCDescription, Data = "--" };
            fdirLevel1DisplayItem = new DisplayItem { Title = Group10.FdirLevel1StatusName, Tooltip = Group10.FdirLevel1StatusDescription, Data = "--" };
            fdirLevel2DisplayItem = new DisplayItem { Title = Group10.FdirLevel2StatusName, Tooltip = Group10.FdirLevel2StatusDescription, Data = "--" };
            fdirLevel4DisplayItem = new DisplayItem { Title = Group10.FdirLevel4StatusName, Tooltip = Group10.FdirLevel4StatusDescription, Data = "--" };
            fdirLevel5DisplayItem = new DisplayItem { Title = Group10.FdirLevel5StatusName, Tooltip = Group10.FdirLevel5StatusDescription, Data = "--" };
            extendedStatusDisplayItem = new DisplayItem { Title = Group10.ExtendedStatusName, Tooltip = Group10.ExtendedStatusDescription, Data = "--" };
            extendedStatus2DisplayItem = new DisplayItem { Title = Group10.ExtendedStatus2Name, Tooltip = Group10.ExtendedStatus2Description, Data = "--" };
            // The initializer order is the order the general rows are listed in.
            GeneralDisplayItems = new ObservableCollection<DisplayItem>
            {
                generalStatusADisplayItem, generalStatusBDisplayItem, generalStatusCDisplayItem,
                fdirLevel1DisplayItem, fdirLevel2DisplayItem, fdirLevel4DisplayItem, fdirLevel5DisplayItem,
                extendedStatusDisplayItem, extendedStatus2DisplayItem,
            };

            // Unlike the Group10 rows, the GNSS rows carry no tooltip.
            navigationSolutionStatusDisplayItem = new DisplayItem { Title = Group3.NavigationSolutionStatusName, Data = "--" };
            numberOfSVTrackedDisplayItem = new DisplayItem { Title = Group3.NumSvsTrackedName, Data = "--" };
            hdopDisplayItem = new DisplayItem { Title = Group3.HdopName, Data = "--" };
            vdopDisplayItem = new DisplayItem { Title = Group3.VdopName, Data = "--" };
            dgpsCorrectionLatencyDisplayItem = new DisplayItem { Title = Group3.DgpsLatencyName, Data = "--" };
            dgpsReferenceIdDisplayItem = new DisplayItem { Title = Group3.DgpsRefIdName, Data = "--" };
            gpsUtcWeekNumberDisplayItem = new DisplayItem { Title = Group3.GpsUtcWeekNumberName, Data = "--" };
            gpsUtcTimeOffsetDisplayItem = new DisplayItem { Title = Group3.GpsUtcTimeOffsetName, Data = "--" };
            geoidalSeparationDisplayItem = new DisplayItem { Title = Group3.GeoidSeparationName, Data = "--" };
            gnssReceiverTypeDisplayItem = new DisplayItem { Title = Group3.GnssReceiverTypeName, Data = "--" };
            GnssDisplayItems = new ObservableCollection<DisplayItem>
            {
                navigationSolutionStatusDisplayItem, numberOfSVTrackedDisplayItem, hdopDisplayItem, vdopDisplayItem,
                dgpsCorrectionLatencyDisplayItem, dgpsReferenceIdDisplayItem, gpsUtcWeekNumberDisplayItem,
                gpsUtcTimeOffsetDisplayItem, geoidalSeparationDisplayItem, gnssReceiverTypeDisplayItem,
            };

            // The collection initializer calls Add, so listing the same group id twice would throw
            // here.
            _groupClearManagers = new Dictionary<int, GroupClearManager>
            {
                { Group3.GroupId, new GroupClearManager { OnClear = ClearGroup3 } },
                { Group7.GroupId, new GroupClearManager { OnClear = ClearGroup7 } },
                { Group10.GroupId, new GroupClearManager { OnClear = ClearGroup10 } },
                { Group29.GroupId, new GroupClearManager { OnClear = ClearGroup29 } },
            };

            // ClearDataThreshold counts seconds, so the clear check runs once a second.
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            // A DispatcherTimer ticks on the dispatcher of the thread that created it. Built on
            // the UI thread, OnTimerTick can update the bound rows directly.
            timer.Tick += OnTimerTick;
            // Ticks begin at construction, before any group has arrived.
            timer.Start();
        }
    }
}
