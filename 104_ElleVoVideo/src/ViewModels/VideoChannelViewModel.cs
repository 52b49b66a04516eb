/*
 * Edits one VideoChannel's settings through a private VideoChannelConfig copy named local. Each
 * bound property reads and writes local, and the channel's own config changes only in
 * SaveChangesAsync, which hands local to UpdateConfigAsync and then persists through the service.
 * MediaSelectionVM is built on the same local instance and follows this screen's activation, so
 * HasChanges checks both it and local. The view model also drives recording, picks a capture
 * folder, opens itself as a configuration dialog and opens the intrinsics dialog, after which it
 * reloads from the channel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Video.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Threading.Tasks;

namespace ElleVo.Video.ViewModels
{
    class VideoChannelViewModel : SaveableScreenAsync
    {
        /// <summary>
        /// RevertChanges reassigns this field, which is why it is not readonly.
        /// </summary>
        VideoChannelConfig local;
        private readonly IVideoChannelService service;

        public VideoChannelViewModel(
            VideoChannel videoChannel,
            IVideoChannelService service,
            DialogButtons buttons = DialogButtons.OKCancel | DialogButtons.Apply)
            : base(buttons)
        {
            DisplayName = "Configure Video";
            VideoChannel = videoChannel;
            this.service = service;

            local = new VideoChannelConfig(VideoChannel.Config);

            // MediaSelectionVM receives local itself rather than the channel's config, so both
            // editors share one uncommitted copy. ActivateWith and DeactivateWith tie its
            // activation and deactivation to this screen.
            MediaSelectionVM = new MediaSelectionViewModel(local, DialogButtons.None);
            MediaSelectionVM.ActivateWith(this);
            MediaSelectionVM.DeactivateWith(this);
        }

        public VideoChannel VideoChannel { get; }

        public string Name
        {
            get => local.Name;
            set
            {
                local.Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public bool AutoReconnect
        {
            get => local.AutoReconnect;
            set
            {
                local.AutoReconnect = value;
                NotifyOfPropertyChange(() => AutoReconnect);
            }
        }

        public bool DetectQRCodes
        {
            get => local.DetectQRCodes;
            set
            {
                local.DetectQRCodes = value;
                NotifyOfPropertyChange(() => DetectQRCodes);
            }
        }

        public bool ShowRegionOfInterest
        {
            get => local.ShowRegionOfInterest;
            set
            {
                local.ShowRegionOfInterest = value;
                NotifyOfPropertyChange(() => ShowRegionOfInterest);
            }
        }

        public bool HighlightQRCodes
        {
            get => local.HighlightQRCodes;
            set
            {
                local.HighlightQRCodes = value;
                NotifyOfPropertyChange(() => HighlightQRCodes);
            }
        }

        public bool InverseQrCode
        {
            get => local.InverseQrCode;
            set
            {
                local.InverseQrCode = value;
                NotifyOfPropertyChange(() => InverseQrCode);
            }
        }

        public bool DownSampleForQrDetection
        {
            get => local.DownSampleForQrDetection;
            set
            {
                local.DownSampleForQrDetection = value;
                NotifyOfPropertyChange(() => DownSampleForQrDetection);
            }
        }

        public int QrDownSampleHeight
        {
            get => local.QrDownSampleHeight;
            set
            {
                // The value is passed through MathHelpers.Clamp with 100 and 10000 as bounds
                // before it is stored. The notification lets the view show the stored value if it
                // differs from what was typed.
                local.QrDownSampleHeight = MathHelpers.Clamp(value, 100, 10000);
                NotifyOfPropertyChange(() => QrDownSampleHeight);
            }
        }

        public int QrDownSampleWidth
        {
            get => local.QrDownSampleWidth;
            set
            {
                // This uses the same bounds as QrDownSampleHeight.
                local.QrDownSampleWidth = MathHelpers.Clamp(value, 100, 10000);
                NotifyOfPropertyChange(() => QrDownSampleWidth);
            }
        }

          
        public MediaSelectionViewModel MediaSelectionVM { get; set; }

        public string CaptureLocation
        {
            get => local.CaptureLocation;
            set
            {
                local.CaptureLocation = value;
                NotifyOfPropertyChange(() => CaptureLocation);
            }
        }

        public double Rotation
        {
            get => local.Rotation;
            set
            {
                local.Rotation = value;
                NotifyOfPropertyChange(() => Rotation);
            }
        }

        public bool IsRecording => VideoChannel.IsRecording;

        public bool IsNotRecording => !VideoChannel.IsRecording;

        private AsyncDelegateCommand startRecordingCommand;

        public ICommand StartRecordingCommand =>
            startRecordingCommand ?? (startRecordingCommand =
                new AsyncDelegateCommand(() => StartRecordingAsync(), () => CanStartRecording()));

        /// <summary>
        /// Acts as a toggle. It starts recording when the channel allows a start, otherwise stops
        /// recording when a stop is allowed, and does nothing if neither holds.
        /// </summary>
        private async Task StartRecordingAsync()
        {
            if (VideoChannel.CanStartRecording())
            {
                await VideoChannel.StartRecordingAsync();
            }
            else if (VideoChannel.CanStopRecording())
            {
                await VideoChannel.StopRecordingAsync();
            }

            NotifyOfPropertyChange(() => IsRecording);
        }

        public bool CanStartRecording()
        {
            // The command is enabled whenever either direction of the toggle is possible.
            return VideoChannel.CanStartRecording() || VideoChannel.CanStopRecording();
        }

        public bool CanStop => VideoChannel.IsRunning;

        private RelayCommand setCaptureLocationCommand;

        public ICommand SetCaptureLocationCommand =>
            setCaptureLocationCommand ?? (setCaptureLocationCommand =
                new RelayCommand(param => SetCaptureLocation(), param => CanSetCaptureLocation()));

        private void SetCaptureLocation()
        {
            // The suggested folder is Clips under Config.SharedDataProjectFolder plus the current,
            // possibly unsaved, Name, for example Clips\Cam1 for a channel named Cam1. It is
            // created first so the picker can open in it, and CreateDirectory does nothing if the
            // folder already exists.
            var videoFolder = Path.Combine(Config.SharedDataProjectFolder, "Clips", Name);
            try
            {
                Directory.CreateDirectory(videoFolder);
                CommonOpenFileDialog dlg = new CommonOpenFileDialog { IsFolderPicker = true, InitialDirectory = videoFolder };
                if (dlg.ShowDialog() == CommonFileDialogResult.Ok
                    && !string.IsNullOrWhiteSpace(dlg.FileName))
                {
                    CaptureLocation = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from creating the folder or from the dialog, is shown in an
                // error box and leaves CaptureLocation unchanged.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanSetCaptureLocation()
        {
            return true;
        }

        private RelayCommand configureCommand;

        public ICommand ConfigureCommand =>
            configureCommand ?? (configureCommand =
                new RelayCommand(param => Configure(), param => CanConfigure()));

        private void Configure()
        {
            DialogHelper.ShowDialog(this);
            // Refresh re-raises every property after the dialog returns, so other bindings to this
            // view model pick up the edits made in the dialog.
            Refresh();
        }

        public bool CanConfigure()
        {
            return true;
        }

        /// <summary>
        /// Editing is allowed exactly when the channel reports it can start. CanNotEdit is the
        /// negation, for bindings that need the inverse.
        /// </summary>
        public bool CanEdit => VideoChannel.CanStart();

        public bool CanNotEdit => !CanEdit;
            
        private RelayCommand intrinsicsCommand;

        public ICommand IntrinsicsCommand =>
            intrinsicsCommand ?? (intrinsicsCommand =
                new RelayCommand(param => Intrinsics(), param => CanIntrinsics()));

        private void Intrinsics()
        {
            DialogHelper.ShowDialog(new IntrinsicsViewModel(VideoChannel));
            // Rebuilding local from VideoChannel.Config makes the copy reflect the channel's
            // config as it stands after the intrinsics dialog. Unsaved edits made here are
            // discarded.
            RevertChanges();
        }

        public bool CanIntrinsics()
        {
            return !VideoChannel.IsRunning;
        }

        public override bool HasChanges()
        {
            return MediaSelectionVM.HasChanges() || !local.Equals(VideoChannel.Config);
        }

        public override async Task SaveChangesAsync()
        {
            // MediaSelectionVM is saved before local is handed to the channel. The service config
            // is written only after UpdateConfigAsync completes.
            MediaSelectionVM.SaveChanges();
            await VideoChannel.UpdateConfigAsync(local);
            service.SaveConfig();
        }

        public override void RevertChanges()
        {
            // Times the whole revert, including closing and rebuilding MediaSelectionVM, and
            // writes the elapsed seconds to Trace with one decimal place.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Replaces the local copy and rebuilds MediaSelectionVM so it shares the new instance.
            // The old editor is closed, which disposes its device service; the new one starts
            // from the new copy and is activated at once if this screen is active.
            local = new VideoChannelConfig(VideoChannel.Config);
            ScreenExtensions.TryDeactivate(MediaSelectionVM, true);
            MediaSelectionVM = new MediaSelectionViewModel(local, DialogButtons.None);
            MediaSelectionVM.ActivateWith(this);
            MediaSelectionVM.DeactivateWith(this);
            if (IsActive)
            {
                ScreenExtensions.TryActivate(MediaSelectionVM);
            }
            // Refresh makes every bound property re-read the new local copy.
            Refresh();
            sw.Stop();
            Trace.WriteLine($"Revert Video Channel in {sw.Elapsed.TotalSeconds:F1} seconds");
        }
    }
}
