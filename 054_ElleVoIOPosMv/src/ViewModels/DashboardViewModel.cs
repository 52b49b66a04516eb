/*
 * Shows live POS MV status on a dashboard by moving raw group packets from the device to the
 * screen in three stages. The device's status event queues each byte array in a channel. A
 * background loop drains the channel and keeps only the newest bytes per group ID in a locked
 * dictionary. The base class's UpdateData hook then parses groups 3, 7, 10 and 29 and writes
 * formatted strings into bindable display items. A GroupClearManager per group counts timer ticks
 * without fresh data and, once past its threshold, can reset that group's items to "--".
 */
using ElleVo.ResourceLibrary.fa;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Media;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IO.PosMv.Events;
using ElleVo.IO.PosMv.Models;
using ElleVo.IODevice;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;

namespace ElleVo.IO.PosMv.ViewModels
{
    [Export(typeof(DashboardViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed partial class DashboardViewModel : DispatcherBackgroundServiceTool
    {
        // Channel infrastructure
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Decouples the device's event thread from parsing: OnStatusMessage writes packets here
        /// and the loop in ExecuteAsync reads them.
        /// </summary>
        private readonly Channel<byte[]> _messageChannel;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the newest undisplayed bytes for each group ID. A null value means the last packet
        /// for that group has already been rendered, and UpdateData skips it until ProcessPacket
        /// stores a new one.
        /// </summary>
        private readonly Dictionary<int, byte[]> _statusMessages = new Dictionary<int, byte[]>();
        public DashboardMainTabViewModel DashboardMainTabViewModel { get; }

        // Display items
        private readonly TimeSynchronizationStatusItem timeSynchronizationStatusItem;

        private readonly DisplayItem generalStatusADisplayItem;
        private readonly DisplayItem generalStatusBDisplayItem;
        private readonly DisplayItem generalStatusCDisplayItem;
        private readonly DisplayItem fdirLevel1DisplayItem;
        private readonly DisplayItem fdirLevel2DisplayItem;
        private readonly DisplayItem fdirLevel3DisplayItem;
        private readonly DisplayItem fdirLevel4DisplayItem;
        private readonly DisplayItem fdirLevel5DisplayItem;
        private readonly DisplayItem extendedStatusDisplayItem;
        private readonly DisplayItem extendedStatus2DisplayItem;
        private readonly DisplayItem navigationSolutionStatusDisplayItem;
        private readonly DisplayItem numberOfSVTrackedDisplayItem;
        private readonly DisplayItem hdopDisplayItem;
        private readonly DisplayItem vdopDisplayItem;
        private readonly DisplayItem dgpsCorrectionLatencyDisplayItem;
        private readonly DisplayItem dgpsReferenceIdDisplayItem;
        private readonly DisplayItem gpsUtcWeekNumberDisplayItem;
        private readonly DisplayItem gpsUtcTimeOffsetDisplayItem;
        private readonly DisplayItem geoidalSeparationDisplayItem;
        private readonly DisplayItem gnssReceiverTypeDisplayItem;
        private System.Windows.Threading.DispatcherTimer timer;


        /// <summary>
        /// Timer to clear stale data from display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // A throw from any OnClear callback ends this tick's loop, so the managers after it
            // are not checked until the next tick; the exception is discarded.
            try
            {
                foreach (var item in _groupClearManagers.Values)
                {
                    item.ClearCheck();
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Keyed by the same group IDs that UpdateData indexes. If a group has data in
        /// _statusMessages but no manager here, the indexer throws KeyNotFoundException inside
        /// UpdateData.
        /// </summary>
        private Dictionary<int, GroupClearManager> _groupClearManagers { get; set; }

        /// <summary>
        /// Gets the display items.
        /// </summary>
        public ObservableCollection<StatusItem> GeneralStatusItems { get; private set; }

        public ObservableCollection<DisplayItem> GeneralDisplayItems { get; private set; }

        public ObservableCollection<DisplayItem> GnssDisplayItems { get; private set; }

        /// <summary>
        /// Binds the dashboard to a device and returns itself for chaining. A null device leaves
        /// Device null and attaches no handlers. Otherwise the title follows the device name and
        /// status packets start flowing into the channel.
        /// </summary>
        public DashboardViewModel WithDevice(PosMvDevice device)
        {
            Device = device;
            if(Device == null) { return this; }
            this.DisplayName = Device.Name;
            Device.ConfigurationChanged += OnDeviceConfigChanged;
            Device.OnStatusMessage += OnStatusMessage;
            return this;
        }

        /// <summary>
        /// Called when initializing.
        /// </summary>
        protected override void OnInitialize()
        {
            // Start background data service
            Task.Run(async () => await StartAsync(CancellationToken.None));

            // Start dashboard display timer
            base.Start(1000);
        }
        
        /// <summary>
        /// Called when deactivating.
        /// </summary>
        /// <param name="close"></param>
        protected override void OnDeactivate(bool close)
        {
            // Handlers are detached and the background loop stopped only when the screen closes; a
            // plain deactivation keeps collecting packets.
            if (close)
            {
                Device.ConfigurationChanged -= OnDeviceConfigChanged;
                Device.OnStatusMessage -= OnStatusMessage;
                // The stop runs fire-and-forget on the thread pool, so OnDeactivate returns before
                // the loop has ended.
                Task.Run(async () => await StopAsync(CancellationToken.None));
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public PosMvDevice Device { get; private set; }

        public override PaneLocation PreferredLocation { get; }
        #region SaveState/LoadState

        /// <summary>
        /// Persists only the bound device's ID, or Guid.Empty when unbound, as the DeviceId
        /// attribute that LoadState reads back.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            return new XElement(name, new XAttribute("DeviceId", Device?.Id ?? Guid.Empty));
        }

        public override void LoadState(XElement state)
        {
            // A missing state element leaves the dashboard unbound.
            if (state == null)
            {
                return;
            }

            // The explicit Guid conversion throws if the attribute is missing, and the dashboard is
            // left unbound if no device has that ID.
            var deviceId = (Guid) state.Attribute("DeviceId");
            // A device with that ID that is not a PosMvDevice becomes null through the as cast,
            // which WithDevice treats like no device.
            WithDevice(_deviceService.Devices.FirstOrDefault(i => i.Id == deviceId) as PosMvDevice);
        }

        #endregion

        /// <summary>
        /// Called when [device config changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDeviceConfigChanged(object sender, EventArgs e)
        {
            // Keeps the tab title in step when the device's configuration changes its name.
            this.DisplayName = Device.Name;
        }

        private void OnStatusMessage(object sender, GroupEventArgs e)
        {
            // Runs on whatever thread raises the event and never blocks. If TryWrite returns
            // false, the packet is silently dropped.
            _ = _messageChannel.Writer.TryWrite(e.GroupData);
        }

        #region Data Display Methods

        /// <summary>
        /// Resets to the "--" placeholder exactly the ten items that UpdateData fills from group 3.
        /// </summary>
        public void ClearGroup3()
        {
            navigationSolutionStatusDisplayItem.Data = "--";
            numberOfSVTrackedDisplayItem.Data = "--";
            hdopDisplayItem.Data = "--";
            vdopDisplayItem.Data = "--";
            dgpsCorrectionLatencyDisplayItem.Data = "--";
            dgpsReferenceIdDisplayItem.Data = "--";
            gpsUtcWeekNumberDisplayItem.Data = "--";
            gpsUtcTimeOffsetDisplayItem.Data = "--";
            geoidalSeparationDisplayItem.Data = "--";
            gnssReceiverTypeDisplayItem.Data = "--";
        }

        /// <summary>
        /// Group 7 feeds only the time synchronization item, whose Clear also swaps in the no-data
        /// image.
        /// </summary>
        public void ClearGroup7()
        {
            timeSynchronizationStatusItem.Clear();
        }

        /// <summary>
        /// Resets the group 10 flag items held here and then the ones on the main tab.
        /// </summary>
        public void ClearGroup10()
        {
            generalStatusADisplayItem.Data = "--";
            generalStatusBDisplayItem.Data = "--";
            generalStatusCDisplayItem.Data = "--";
            fdirLevel1DisplayItem.Data = "--";
            fdirLevel2DisplayItem.Data = "--";
            fdirLevel4DisplayItem.Data = "--";
            fdirLevel5DisplayItem.Data = "--";
            extendedStatusDisplayItem.Data = "--";
            extendedStatus2DisplayItem.Data = "--";

            DashboardMainTabViewModel.ClearGroup10();
        }

        /// <summary>
        /// Group 29 is shown only on the main tab, so clearing is delegated there.
        /// </summary>
        public void ClearGroup29()
        {
            DashboardMainTabViewModel.ClearGroup29();
        }
        #endregion

        /// <summary>
        /// Executes the background data processing task
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // WaitToReadAsync returns false once the channel's writer is completed, which ends
                // the loop normally. Cancelling stoppingToken throws OperationCanceledException,
                // which is caught below.
                while (await _messageChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                {
                    // Drains every queued packet before waiting again, so a burst of packets costs
                    // one wake-up.
                    while (_messageChannel.Reader.TryRead(out var message))
                    {
                        ProcessPacket(message);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Expected during shutdown
            }
            catch (Exception ex)
            {
                // Any other exception is logged and ends the loop, so this run processes no
                // further packets.
                _logger.LogError(ex, "Error in POSMV dashboard");
            }
        }

        private void ProcessPacket(byte[] data)
        {
            // The packet is parsed here only to read its group ID. The raw bytes are stored, and
            // the group-specific types are built from them only in UpdateData.
            Packet packet = new Packet(data);
            // Later packets of the same group overwrite earlier ones, so the display shows only
            // the newest. This dictionary is written here on the background task and read in
            // UpdateData, both under a lock on the dictionary.
            lock (_statusMessages)
            {
                _statusMessages[packet.GroupID] = data;
            }
        }

        /// <summary>
        /// Holds the dictionary lock for the whole pass, so ProcessPacket waits while the display
        /// is updated. For each of groups 3, 7, 10 and 29, a non-null entry is taken and marked
        /// null, its watchdog is reset, and the bytes are parsed into display strings. Example: if
        /// two group 10 packets arrive between calls, only the second is shown. If none arrive, the
        /// entry stays null, nothing changes on screen, and that group's no-data count keeps rising
        /// with each timer tick.
        /// </summary>
        protected override void UpdateData()
        {
            lock (_statusMessages)
            {
            if (_statusMessages.TryGetValue(Group3.GroupId, out byte[] group3Data))
            {
                if (group3Data != null)
                {
                    // Nulling instead of removing keeps the key, so the next pass finds it but
                    // skips rendering until fresh data replaces it.
                    _statusMessages[Group3.GroupId] = null;
                    // Resets the no-data count so the timer does not blank this group.
                    _groupClearManagers[Group3.GroupId].PetTheDog();

                    Group3 group3 = new Group3(new Packet(group3Data));

                    // Enum names are spaced for display; for example, "FullySynchronized" becomes
                    // "Fully Synchronized".
                    navigationSolutionStatusDisplayItem.Data = Utils.FormatFlagNames(group3.NavigationSolutionStatus.ToString());
                    numberOfSVTrackedDisplayItem.Data = group3.NumSvsTracked.ToString();
                    hdopDisplayItem.Data = group3.HDOP.ToString();
                    vdopDisplayItem.Data = group3.VDOP.ToString();
                    dgpsCorrectionLatencyDisplayItem.Data = group3.DgpsLatency.ToString();
                    dgpsReferenceIdDisplayItem.Data = group3.DgpsRefId.ToString();
                    gpsUtcWeekNumberDisplayItem.Data = group3.GpsUtcWeekNumber.ToString();
                    gpsUtcTimeOffsetDisplayItem.Data = group3.GpsUtcTimeOffset.ToString();
                    geoidalSeparationDisplayItem.Data = group3.GeoidSeparation.ToString();
                    gnssReceiverTypeDisplayItem.Data = Utils.FormatFlagNames(group3.GnssReceiverType.ToString());

                }
            }
            if (_statusMessages.TryGetValue(Group7.GroupId, out byte[] group7Data))
            {
                if (group7Data != null)
                {
                    _statusMessages[Group7.GroupId] = null;
                    _groupClearManagers[Group7.GroupId].PetTheDog();

                    Group7 group7 = new Group7(new Packet(group7Data));
                    // All of group 7's display goes through the status item, which picks the
                    // title, icon and tooltip.
                    timeSynchronizationStatusItem.Update(group7.TimeSynchronizationStatus);
                }
            }
            if (_statusMessages.TryGetValue(Group10.GroupId, out byte[] group10Data))
            {
                if (group10Data != null)
                {
                    _statusMessages[Group10.GroupId] = null;
                    _groupClearManagers[Group10.GroupId].PetTheDog();

                    Group10 group10 = new Group10(new Packet(group10Data));

                    generalStatusADisplayItem.Data = Utils.FormatFlagNames(group10.GeneralStatusA.ToString());
                    generalStatusBDisplayItem.Data = Utils.FormatFlagNames(group10.GeneralStatusB.ToString());
                    generalStatusCDisplayItem.Data = Utils.FormatFlagNames(group10.GeneralStatusC.ToString());
                    fdirLevel1DisplayItem.Data = Utils.FormatFlagNames(group10.FDIRLevel1Status.ToString());
                    fdirLevel2DisplayItem.Data = Utils.FormatFlagNames(group10.FDIRLevel2Status.ToString());
                    fdirLevel4DisplayItem.Data = Utils.FormatFlagNames(group10.FDIRLevel4Status.ToString());
                    fdirLevel5DisplayItem.Data = Utils.FormatFlagNames(group10.FDIRLevel5Status.ToString());
                    extendedStatusDisplayItem.Data = Utils.FormatFlagNames(group10.ExtendedStatus.ToString());
                    extendedStatus2DisplayItem.Data = Utils.FormatFlagNames(group10.ExtendedStatus2.ToString());

                    // The main tab receives the same parsed group for its own items.
                    DashboardMainTabViewModel.UpdateGroup10(group10);
                }
            }

            if (_statusMessages.TryGetValue(Group29.GroupId, out byte[] group29Data))
            {
                // The entry is removed here and re-added as null below, which leaves the same end
                // state as for the other groups.
                _statusMessages.Remove(Group29.GroupId);
                if (group29Data != null)
                {
                    _statusMessages[Group29.GroupId] = null;
                    _groupClearManagers[Group29.GroupId].PetTheDog();

                    var group29 = new Group29(new Packet(group29Data));
                    DashboardMainTabViewModel.UpdateGroup29(group29);
                }
            }
            }
        }
    }

    /// <summary>
    /// Acts as a watchdog for one group's display: PetTheDog is called when data is shown and
    /// ClearCheck on each timer tick. With the default threshold of 5, the first five checks
    /// without data do nothing. The sixth raises the count to 6, invokes OnClear once and sets
    /// _cleared; later checks stay silent until PetTheDog.
    /// </summary>
    public class GroupClearManager
    {
        private int _noDataCount;
        private bool _cleared;

        /// <summary>
        /// seconds without data before clearing display
        /// </summary>
        public int ClearDataThreshold { get; set; } = 5;

        public GroupClearManager()
        {

        }

        /// <summary>
        /// Invoked at most once per quiet period; when it is null, the manager still marks itself
        /// cleared.
        /// </summary>
        public Action OnClear { get; set; }

        public void PetTheDog()
        {
            _noDataCount = 0;

            // Resetting _cleared lets a later quiet period trigger OnClear again.
            if(_cleared)
            {
                // re-enable display updates
                _cleared = false;
            }
        }

        public void ClearCheck()
        {
            _noDataCount++;
            if (_noDataCount > ClearDataThreshold && !_cleared)
            {
                OnClear?.Invoke();
                _cleared = true;
            }
        }
    }

    /// <summary>
    /// Bindable text cell. Each setter returns early when the value is unchanged, so repeated
    /// identical updates raise no PropertyChanged.
    /// </summary>
    public class DisplayItem : BindableObject
    {
        private string title;
        private string tooltip;
        private string data;

        public string Title
        {
            get => title;
            set
            {
                if (title == value)
                {
                    return;
                }

                title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public string Tooltip
        {
            get => tooltip;
            set
            {
                if (tooltip == value)
                {
                    return;
                }

                tooltip = value;
                NotifyOfPropertyChange(nameof(Tooltip));
            }
        }

        public string Data
        {
            get => data;
            set
            {
                if (data == value)
                {
                    return;
                }

                data = value;
                NotifyOfPropertyChange(nameof(Data));
            }
        }
    }

    /// <summary>
    /// The image comparison is by reference, so reusing the shared images from Images avoids
    /// needless notifications.
    /// </summary>
    public class StatusItem : DisplayItem
    {
        private ImageSource statusImage;

        public ImageSource StatusImage
        {
            get => statusImage;
            set
            {
                if (statusImage == value)
                {
                    return;
                }

                statusImage = value;
                NotifyOfPropertyChange(nameof(StatusImage));
            }
        }
    }

    /// <summary>
    /// Maps a time synchronization state to a title, icon and tooltip. A status outside the four
    /// handled cases changes nothing and leaves the previous display.
    /// </summary>
    public class TimeSynchronizationStatusItem : StatusItem
    {
        public void Update(TimeSynchronizationStatus status)
        {
            switch (status)
            {
                case TimeSynchronizationStatus.NotSynchronized:
                    // Produces titles such as "Time Fully Synchronized".
                    this.Title = $"Time {Utils.FormatFlagNames(status.ToString())}";
                    this.StatusImage = Images.BadStatusImage;
                    this.Tooltip =
                        "No synchronization indicates that the POS MV has not synchronized to GPS time. This is the case if " +
                        "the GPS receiver has not initialized and provided time recovery data to the POS MV.";
                    break;
                case TimeSynchronizationStatus.Synchronizing:
                    this.Title = $"Time {Utils.FormatFlagNames(status.ToString())}";
                    this.StatusImage = Images.PendingStatusImage;
                    this.Tooltip =
                        "Synchronizing indicates that the POS MV is in the process of synchronizing to GPS time. This lasts " +
                        "on the order of 10-20 seconds as the POS MV establishes its internal clock offset and drift parameters.";
                    break;
                case TimeSynchronizationStatus.FullySynchronized:
                    this.Title = $"Time {Utils.FormatFlagNames(status.ToString())}";
                    this.StatusImage = Images.OkStatusImage;
                    this.Tooltip =
                        "Fully synchronized indicates that the POS MV has established synchronization to GPS time with " +
                        "less than 10 microseconds error and is maintaining the synchronization once per second.";
                    break;
                case TimeSynchronizationStatus.UsingOldOffset:
                    // This case omits the "Time" prefix, giving "Using Old Offset".
                    this.Title = Utils.FormatFlagNames(status.ToString()) ?? "";
                    this.StatusImage = Images.PendingStatusImage;
                    this.Tooltip =
                        "Using old offset indicates that the POS MV is using the last good clock offset to compute GPS times. " +
                        "The POS MV has either not received a PPS or time recovery message or has rejected erroneous GPS time " +
                        "synchronization data.";
                    break;
            }
        }

        /// <summary>
        /// Clears the display
        /// </summary>
        public void Clear()
        {
            // Shows the gray no-data icon with "--" text; ClearGroup7 calls this when group 7 has
            // gone quiet.
            Title = "--";
            StatusImage = Images.NoDataStatusImage;
            Tooltip = "--";
        }
    }
}
