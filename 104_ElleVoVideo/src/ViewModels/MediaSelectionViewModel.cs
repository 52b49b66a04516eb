/*
 * Edits a copy of a channel's media configuration, choosing a live device, a video file or a
 * network address as the source. For devices, a LiveQueryService lists devices, then the selected
 * device's input lines, then video formats; each selection writes its index into the copy, tells
 * the service, and refreshes the next level, which reselects the entry whose index matches the
 * stored setting. EnsureValid creates the service when the source is Device and disposes it for
 * File or Network. Saving copies the edited copy into the channel config; reverting copies it back
 * and re-validates.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Video.Models;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.Video.ViewModels
{
    internal class MediaSelectionViewModel : SaveableScreen
    {
        /// <summary>
        /// Instantiate media selector with input model to show current channel selection
        /// and writable output model
        /// </summary>
        public MediaSelectionViewModel(VideoChannelConfig videoChannelConfig, DialogButtons buttons = DialogButtons.Ok) : base(buttons)
        {
            DisplayName = "Media Selection";
            this.videoChannelConfig = videoChannelConfig;
            local = new MediaSelectionConfig(videoChannelConfig.MediaConfig);

            MediaSources = new BindableCollection<MediaSource>
            {
                Video.MediaSource.Device,
                Video.MediaSource.File,
                Video.MediaSource.Network
            };

            LiveInputDevices = new BindableCollection<LiveDevice>();
            InputLines = new BindableCollection<LiveInputLine>();
            VideoFormats = new BindableCollection<VideoFormat>();
        }

        protected override void OnInitialize()
        {
            // Devices are only listed when the screen opens on a Device source; switching to
            // Device later creates the service in EnsureValid but leaves the list for
            // RefreshDevicesCommand.
            if (MediaSource == Video.MediaSource.Device)
            {
                liveQueryService = new LiveQueryService();
                LiveInputDevices.AddRange(liveQueryService?.GetLiveDevices());
                // Restores the previously chosen device by stored index; a match starts the line
                // and format cascade, while no match leaves every list below it empty.
                SelectedInputDevice = LiveInputDevices.FirstOrDefault(i => i.Index == local.SelectedInputIndex);
            }
            // For File or Network no service exists yet, so this only checks the source value; a
            // value outside the three handled ones throws.
            EnsureValid();
            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // The service is released only on close, so a deactivated but still open screen
                // keeps using the same service.
                liveQueryService?.Dispose();
                liveQueryService = null;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Source category from which media content is derived
        /// </summary>
        public BindableCollection<MediaSource> MediaSources { get; }

        public MediaSource MediaSource
        {
            get => local.Source;
            set
            {
                // Reselecting the current source does nothing, so the service is neither recreated
                // nor disposed.
                if (local.Source == value)
                {
                    return;
                }

                local.Source = value;
                EnsureValid();

                NotifyOfPropertyChange(nameof(IsDevice));
                NotifyOfPropertyChange(nameof(IsFile));
                NotifyOfPropertyChange(nameof(IsNetwork));
            }
        }

        public bool IsDevice => MediaSource == Video.MediaSource.Device;

        public bool IsFile => MediaSource == Video.MediaSource.File;

        public bool IsNetwork => MediaSource == Video.MediaSource.Network;

        /// <summary>
        /// Live input computer devices
        /// </summary>
        public BindableCollection<LiveDevice> LiveInputDevices { get; }

        /// <summary>
        /// Currently selected input device
        /// </summary>
        public LiveDevice SelectedInputDevice
        {
            get => selectedInputDevice;
            set
            {
                // The field is stored even when null, but a null device changes nothing else and
                // raises no notification.
                selectedInputDevice = value;

                if (value == null)
                {
                    return;
                }
                local.SelectedInput = value.Name;
                local.SelectedInputIndex = value.Index;
                liveQueryService?.SelectLiveDevice(value);
                // Stale lines and formats are cleared at once so the lists never show entries from
                // the previous device while the worker runs.
                InputLines.Clear();
                VideoFormats.Clear();
                // Lines refresh, then formats, on a worker thread and update bound collections
                // from there; a selected line refreshes formats itself.
                Task.Run(async () =>
                {
                    await RefreshLines();
                    // RefreshLines has already set selectedInputLine, to null when no line matched
                    // local.LineSetting.
                    if (selectedInputLine == null)
                    {
                        await RefreshFormats();
                    }
                });
                NotifyOfPropertyChange(nameof(SelectedInputDevice));
            }
        }

        public BindableCollection<LiveInputLine> InputLines { get; }

        public LiveInputLine SelectedInputLine
        {
            get => selectedInputLine;
            set
            {
                selectedInputLine = value;
                if (value == null)
                {
                    return;
                }
                local.LineSetting = value.Index;
                liveQueryService?.SetInputLine(value);
                // Formats depend on the line, so they are reloaded on a worker thread after the
                // service switches lines.
                Task.Run(() => RefreshFormats());
                NotifyOfPropertyChange(nameof(SelectedInputLine));
            }
        }

        public BindableCollection<VideoFormat> VideoFormats { get; }

        public VideoFormat SelectedVideoFormat
        {
            get => selectedVideoFormat;
            set
            {
                selectedVideoFormat = value;

                if (value == null)
                {
                    return;
                }
                local.ResolutionSetting = value.Index;
                NotifyOfPropertyChange(nameof(SelectedVideoFormat));

                // The frame size is taken from the chosen format's properties after its index is
                // stored.
                local.UpdateFrameSize(value.VideoProps);
            }
        }

        /// <summary>
        /// Setting VideoFile or NetworkAddress raises no notification; SelectChannelVideo calls
        /// Refresh to show the new file.
        /// </summary>
        public string VideoFile
        {
            get => local.VideoFile;
            set => local.VideoFile = value;
        }

        public string NetworkAddress
        {
            get => local.NetworkAddress;
            set => local.NetworkAddress = value;
        }

        public string CustomParameters
        {
            get => local.CustomParameters;
            set
            {
                local.CustomParameters = value;
                NotifyOfPropertyChange(nameof(CustomParameters));
            }
        }

        private RelayCommand channelSelectCommand;

        public ICommand ChannelSelectCommand => channelSelectCommand ??
                 (channelSelectCommand = new RelayCommand(param => SelectChannelVideo(), param => true));

        private void SelectChannelVideo()
        {
            var fileDialog = new OpenFileDialog();
            // GetValueOrDefault treats a dismissed dialog, returning null or false, as cancel and
            // leaves VideoFile unchanged.
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                VideoFile = fileDialog.FileName;
            }
            // Refresh runs even on cancel and rebinds every property.
            Refresh();
        }

        private AsyncDelegateCommand refreshDevicesCommand;

        public ICommand RefreshDevicesCommand => refreshDevicesCommand ?? (refreshDevicesCommand =
                    new AsyncDelegateCommand(() => RefreshDevices(), () => true));

        private async Task RefreshDevices()
        {
            // The list is emptied before the query, so it stays empty if the query fails.
            LiveInputDevices.Clear();
            try
            {
                // The query runs on a pool thread; failures of it or of adding its results are
                // traced, not shown to the user.
                var devices = await Task.Run(() => liveQueryService?.GetLiveDevices());
                LiveInputDevices.AddRange(devices);
                // Selecting the device by stored index starts the line and format refresh again.
                SelectedInputDevice = LiveInputDevices.FirstOrDefault(i => i.Index == local.SelectedInputIndex);
            }
            catch (Exception e)
            {
                Trace.WriteLine("RefreshDevices: " + e.GetBaseException().Message);
            }
        }


        private AsyncDelegateCommand refreshInputLinesCommand;

        public ICommand RefreshInputLinesCommand => refreshInputLinesCommand ?? (refreshInputLinesCommand =
                    new AsyncDelegateCommand(() => RefreshLines(), () => true));

        private async Task RefreshLines()
        {
            InputLines.Clear();
            try
            {
                var lines = await Task.Run(() => liveQueryService?.GetInputLines());
                InputLines.AddRange(lines);
                // Assigning the line, even null, updates selectedInputLine; a match also triggers
                // RefreshFormats.
                SelectedInputLine = InputLines.FirstOrDefault(i => i.Index == local.LineSetting);
            }
            catch (Exception e)
            {
                Trace.WriteLine("RefreshLines: " + e.GetBaseException().Message);
            }
        }


        private AsyncDelegateCommand refreshFormatsCommand;

        public ICommand RefreshFormatsCommand => refreshFormatsCommand ?? (refreshFormatsCommand =
                    new AsyncDelegateCommand(() => RefreshFormats(), () => true));

        private async Task RefreshFormats()
        {
            VideoFormats.Clear();
            try
            {
                var formats = await Task.Run(() => liveQueryService?.GetVideoFormats());
                VideoFormats.AddRange(formats);
                // A format matching local.ResolutionSetting is reselected, which also updates the
                // frame size.
                SelectedVideoFormat = VideoFormats.FirstOrDefault(i => i.Index == local.ResolutionSetting);
            }
            catch (Exception e)
            {
                Trace.WriteLine("RefreshFormats: " + e.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Ensure processes appropriate for media type
        /// </summary>
        private void EnsureValid()
        {
            // Keeps the service alive only for Device sources; any MediaSource value outside the
            // three handled ones throws ArgumentOutOfRangeException.
            switch (MediaSource)
            {
                case Video.MediaSource.Device:
                    if (liveQueryService == null)
                    {
                        liveQueryService = new LiveQueryService();
                    }
                    // A service created here starts with no device, so any current device and line
                    // are pushed to it again.
                    if (selectedInputDevice != null)
                    {
                        liveQueryService?.SelectLiveDevice(selectedInputDevice);
                    }

                    if (selectedInputLine != null)
                    {
                        liveQueryService?.SetInputLine(selectedInputLine);
                    }
                    break;

                case Video.MediaSource.File:
                case Video.MediaSource.Network:
                    // Disposing and nulling the service makes every later liveQueryService?. call
                    // a no-op until Device is chosen again.
                    liveQueryService?.Dispose();
                    liveQueryService = null;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override bool HasChanges()
        {
            return !local.Equals(videoChannelConfig.MediaConfig);
        }

        public override void SaveChanges()
        {
            videoChannelConfig.MediaConfig.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(videoChannelConfig.MediaConfig);
            // EnsureValid follows the reverted source, creating or disposing the service to match
            // it before Refresh rebinds the view.
            EnsureValid();
            Refresh();
        }

        /// <summary>
        /// Null until initialization and whenever EnsureValid runs for a File or Network source.
        /// </summary>
        private LiveQueryService liveQueryService;
        private readonly MediaSelectionConfig local;
        private readonly VideoChannelConfig videoChannelConfig;
        /// <summary>
        /// Backing fields for the selections; each is null when nothing matched the stored index.
        /// </summary>
        private LiveDevice selectedInputDevice;
        private LiveInputLine selectedInputLine;
        private VideoFormat selectedVideoFormat;
    }
}
