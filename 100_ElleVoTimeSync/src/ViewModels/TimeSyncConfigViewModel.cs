/*
 * Backs the time-sync settings screen by exposing a TimeSyncConfig for binding and writing each
 * edit straight into it. Option lists are copied from static tables on TimeSyncConfig and
 * SntpServerConfig. The selected data sources are found by the Ids stored in the config, and any
 * change writes those Ids back. Flags and visibilities that depend on the method are computed from
 * Config.Method, so changing the method raises change notifications for all of them. Most setters
 * ignore unchanged values; the two address setters parse and store every input.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.TimeSync.Models;
using ElleVo.TimeSync.Models.SntpServer;
using Extensions = ElleVo.Common.Time.Extensions;

namespace ElleVo.TimeSync.ViewModels
{
    internal class TimeSyncConfigViewModel : Screen
    {
        /// <summary>
        /// The initializer runs once for each instance. The disclaimer is collapsed when the
        /// process reports system-time privileges and visible otherwise.
        /// </summary>
        public Visibility ShowSyncPcTimeDisclaimer { get; } =
            Win32SystemTime.ProcessHasSystemTimePrivileges()
            ? Visibility.Collapsed
            : Visibility.Visible;

        /// <summary>
        /// The given config is edited in place; UtcTimeSyncConfigViewModel passes a newly built
        /// TimeSyncConfig so that it can cancel the edits.
        /// </summary>
        public TimeSyncConfigViewModel(TimeSyncConfig config)
        {
            DisplayName = "Time Sync Configuration";
            Config = config;

            // Create collections
            TimeSyncMethods = new BindableCollection<Tuple<UtcSyncMethod, string>>(TimeSyncConfig.TimeSyncMethods);
            AvailableOnePpsDataSources = new BindableCollection<DataSource<OnePpsObservation>>(TimeSyncConfig.AvailableOnePpsDataSources);
            // This assignment goes through the setter. A match writes back the same Id. No match
            // leaves the field null and the stored Id untouched, because null equals the initial
            // field value.
            OnePpsDataSource = AvailableOnePpsDataSources.FirstOrDefault(i => i.Id == config.OnePpsDataSourceId);
            AvailableMessageTimeDataSources = new BindableCollection<DataSource>(TimeSyncConfig.AvailableMessageTimeDataSources);
            // Same lookup as for the 1PPS source, this time against the message-time sources.
            MessageDataSource = AvailableMessageTimeDataSources.FirstOrDefault(i => i.Id == config.MessageDataSourceId);
            SntpServerModes = new BindableCollection<Tuple<SntpServerMode, string>>(SntpServerConfig.ServerModes);
            SntpBroadcastPollOptions = new BindableCollection<Tuple<int, string>>(SntpServerConfig.BroadcastPollOptions);
        }

        public TimeSyncConfig Config { get; }

        /// <summary>
        /// Each entry pairs a UtcSyncMethod with its display text, taken from
        /// TimeSyncConfig.TimeSyncMethods.
        /// </summary>
        public ObservableCollection<Tuple<UtcSyncMethod, string>> TimeSyncMethods { get; }

        /// <summary>
        /// Each property derived from Config.Method is notified here so that bound panels update
        /// together. A method-dependent property left out of this list would show a stale value.
        /// </summary>
        public UtcSyncMethod SelectedTimeSyncMethod
        {
            get => Config.Method;
            set
            {
                if (Config.Method == value)
                {
                    return;
                }
                Config.Method = value;
                NotifyOfPropertyChange(nameof(SelectedTimeSyncMethod));
                NotifyOfPropertyChange(nameof(SyncOnPcTime));
                NotifyOfPropertyChange(nameof(SyncOnOnePps));
                NotifyOfPropertyChange(nameof(SyncOnMessage));
                NotifyOfPropertyChange(nameof(SyncOnNone));
                NotifyOfPropertyChange(nameof(NotSyncOnNone));
                NotifyOfPropertyChange(nameof(SyncOnNetwork));
                NotifyOfPropertyChange(nameof(LatencyVisibility));
            }
        }

        public bool NotSyncOnNone => Config.Method != UtcSyncMethod.None;

        public bool SyncOnNone => Config.Method == UtcSyncMethod.None;

        public bool SyncOnPcTime => Config.Method == UtcSyncMethod.Local;

        public bool SyncOnOnePps => Config.Method == UtcSyncMethod.OnePps;

        public bool SyncOnMessage => Config.Method == UtcSyncMethod.Message;

        public bool SyncOnNetwork => Config.Method == UtcSyncMethod.Network;

        public IObservableCollection<DataSource<OnePpsObservation>> AvailableOnePpsDataSources { get; }

        #region OnePpsDataSource

        /// <summary>
        /// Holds the selected object for binding, while the config stores only its Id.
        /// </summary>
        private DataSource onePpsDataSource;
        public DataSource OnePpsDataSource
        {
            get => onePpsDataSource;
            set
            {
                if (onePpsDataSource == value)
                {
                    return;
                }
                onePpsDataSource = value;
                // Clearing the selection stores Guid.Empty instead of keeping the previous Id.
                Config.OnePpsDataSourceId = onePpsDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(OnePpsDataSource));
            }
        }

        #endregion OnePpsDataSource

        public IObservableCollection<DataSource> AvailableMessageTimeDataSources { get; }

        #region MessageDataSource

        private DataSource messageDataSource;
        public DataSource MessageDataSource
        {
            get => messageDataSource;
            set
            {
                if (messageDataSource == value)
                {
                    return;
                }
                messageDataSource = value;
                Config.MessageDataSourceId = messageDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(MessageDataSource));
            }
        }

        #endregion MessageDataSource

        /// <summary>
        /// Text is produced by ToAgeSecondsString(3). Text that ParseStringToTimeSpan cannot turn
        /// into a TimeSpan is ignored without any notification.
        /// </summary>
        public string MessageLatency
        {
            get => Config.MessageLatency.ToAgeSecondsString(3);
            set
            {
                // The value is clamped to the UtcTimeSyncMessage minimum and maximum latencies
                // before it is stored. Raising the notification afterwards makes the field show
                // the clamped value; for example, an entry above MaximumLatency is shown as
                // MaximumLatency.
                if (Extensions.ParseStringToTimeSpan(value) is TimeSpan v && v != Config.MessageLatency)
                {
                    Config.MessageLatency =
                        MathHelpers.Clamp(
                            v,
                            UtcTimeSyncMessage.MinimumLatency,
                            UtcTimeSyncMessage.MaximumLatency);
                    NotifyOfPropertyChange(nameof(MessageLatency));
                }
            }
        }

        /// <summary>
        /// Visible only for the Message and Network methods; every other method collapses the
        /// latency field.
        /// </summary>
        public Visibility LatencyVisibility =>
            Config.Method == UtcSyncMethod.Message || Config.Method == UtcSyncMethod.Network
                ? Visibility.Visible
                : Visibility.Collapsed;

        #region Networked Time Sync

        public bool EnableSntpServer
        {
            get => Config.SntpServerConfig.IsEnabled;
            set
            {
                if (Config.SntpServerConfig.IsEnabled == value)
                {
                    return;
                }
                Config.SntpServerConfig.IsEnabled = value;
                NotifyOfPropertyChange(nameof(EnableSntpServer));
            }
        }

        public ObservableCollection<Tuple<SntpServerMode, string>> SntpServerModes { get; }

        /// <summary>
        /// A mode change also refreshes both visibility properties, which are read from the SNTP
        /// config's IsServer and IsBroadcast flags.
        /// </summary>
        public SntpServerMode SntpServerMode
        {
            get => Config.SntpServerConfig.Mode;
            set
            {
                if (Config.SntpServerConfig.Mode == value)
                {
                    return;
                }
                Config.SntpServerConfig.Mode = value;
                NotifyOfPropertyChange(nameof(SntpServerMode));
                NotifyOfPropertyChange(nameof(SntpServerVisibility));
                NotifyOfPropertyChange(nameof(SntpBroadcastVisibility));
            }
        }

        public string SntpServerAddress
        {
            get => Config.SntpServerConfig.Address.ToString();
            set
            {
                // IPAddress.Parse throws on null or malformed text, so that input leaves the
                // setter as an exception and is not stored. Valid text is stored and notified even
                // when it is unchanged.
                IPAddress address = IPAddress.Parse(value);
                Config.SntpServerConfig.Address = address;
                NotifyOfPropertyChange(nameof(SntpServerAddress));
            }
        }

        /// <summary>
        /// The port is stored exactly as given, with no range check.
        /// </summary>
        public int SntpServerPort
        {
            get => Config.SntpServerConfig.Port;
            set
            {
                if (Config.SntpServerConfig.Port == value)
                {
                    return;
                }
                Config.SntpServerConfig.Port = value;
                NotifyOfPropertyChange(nameof(SntpServerPort));
            }
        }

        public string SntpBroadcastAddress
        {
            get => Config.SntpServerConfig.BroadcastAddress.ToString();
            set
            {
                // Same parsing and storing behaviour as SntpServerAddress.
                IPAddress address = IPAddress.Parse(value);
                Config.SntpServerConfig.BroadcastAddress = address;
                NotifyOfPropertyChange(nameof(SntpBroadcastAddress));
            }
        }

        public ObservableCollection<Tuple<int, string>> SntpBroadcastPollOptions { get; }

        public int SntpBroadcastIntervalExp
        {
            get => Config.SntpServerConfig.BroadcastIntervalExp;
            set
            {
                if (Config.SntpServerConfig.BroadcastIntervalExp == value)
                {
                    return;
                }
                // The int from the bound poll option is narrowed to the config's byte field;
                // SntpBroadcastPollOptions supplies the values offered.
                Config.SntpServerConfig.BroadcastIntervalExp = (byte)value;
                NotifyOfPropertyChange(nameof(SntpBroadcastIntervalExp));
            }
        }

        public Visibility SntpServerVisibility => Config.SntpServerConfig.IsServer
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility SntpBroadcastVisibility => Config.SntpServerConfig.IsBroadcast
            ? Visibility.Visible
            : Visibility.Collapsed;

        #endregion Networked Time Sync

        /// <summary>
        /// Independent of SelectedTimeSyncMethod, so changing it raises no notifications for the
        /// method-dependent properties.
        /// </summary>
        public bool SyncPcTime
        {
            get => Config.SyncPcTime;
            set
            {
                if (Config.SyncPcTime == value)
                {
                    return;
                }
                Config.SyncPcTime = value;
                NotifyOfPropertyChange(nameof(SyncPcTime));
            }
        }

        #region GNSS Leap Seconds

        /// <summary>
        /// The GPS, Galileo and BeiDou leap-second offsets are stored as entered, without range
        /// checks, and each uses the same unchanged-value guard.
        /// </summary>
        public int GpsLeapSeconds
        {
            get => Config.GpsLeapSeconds;
            set
            {
                if (Config.GpsLeapSeconds == value)
                {
                    return;
                }
                Config.GpsLeapSeconds = value;
                NotifyOfPropertyChange(nameof(GpsLeapSeconds));
            }
        }

        public int GalileoLeapSeconds
        {
            get => Config.GalileoLeapSeconds;
            set
            {
                if (Config.GalileoLeapSeconds == value)
                {
                    return;
                }
                Config.GalileoLeapSeconds = value;
                NotifyOfPropertyChange(nameof(GalileoLeapSeconds));
            }
        }

        public int BeiDouLeapSeconds
        {
            get => Config.BeiDouLeapSeconds;
            set
            {
                if (Config.BeiDouLeapSeconds == value)
                {
                    return;
                }
                Config.BeiDouLeapSeconds = value;
                NotifyOfPropertyChange(nameof(BeiDouLeapSeconds));
            }
        }

        #endregion GNSS Leap Seconds
    }
}
