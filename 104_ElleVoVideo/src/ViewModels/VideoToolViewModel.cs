/*
 * Wraps a VideoViewModel as a center pane whose title follows the selected channel's name, falling
 * back to "Video". The wrapped view model activates and deactivates with the pane, and its
 * ChannelChanged event updates the title until the pane is closed. SaveState records the selected
 * channel's Id as ContentId. LoadState reselects that channel before passing the state to the
 * base.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.Video.ViewModels
{
    sealed class VideoToolViewModel : Tool
    {
        public VideoToolViewModel(VideoViewModel viewModel)
            : base(Guid.NewGuid())
        {
            DisplayName = (viewModel.SelectedVideoChannel != null) ? viewModel.SelectedVideoChannel.Name : "Video";
            videoViewModel = viewModel;
            VideoViewModel.ActivateWith(this);
            VideoViewModel.DeactivateWith(this);
            VideoViewModel.ChannelChanged += OnChannelChanged;
        }

        private void OnChannelChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke performs the title change on the UI thread, whichever thread
            // raises ChannelChanged.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisplayName = (VideoViewModel.SelectedVideoChannel != null) ? VideoViewModel.SelectedVideoChannel.Name : "Video";
            });
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Unsubscribing only on close keeps the title updating while the pane is merely
            // deactivated. On close it drops the event's reference to this pane.
            if (close)
            {
                VideoViewModel.ChannelChanged -= OnChannelChanged;
            }
        }

        private VideoViewModel videoViewModel;

        public VideoViewModel VideoViewModel
        {
            get => videoViewModel;
            set
            {
                videoViewModel = value;
                DisplayName = videoViewModel?.DisplayName ?? "Video";
                NotifyOfPropertyChange(() => VideoViewModel);
            }
        }

        /// <summary>
        /// Gets the preferred initial location of the pane.
        /// Getting this property does not ensure that a pane is visible.
        /// </summary>
        public override PaneLocation PreferredLocation => PaneLocation.Center;

        public override XElement SaveState(XName name)
        {
            XElement state = base.SaveState(name);
            state.Add(new XElement("ContentId", GetContentId(VideoViewModel)));
            return state;
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
            {
                return;
            }

            // Casting the element to Guid? yields null when ContentId is absent, so state without
            // it skips the channel selection.
            Guid? contentId = (Guid?)state.Element("ContentId");
            if (contentId.HasValue)
            {
                VideoViewModel.SelectVideoChannel(contentId.Value);
            }

            base.LoadState(state);
        }

        public static Guid GetContentId(VideoViewModel vm)
        {
            return vm.SelectedVideoChannel?.Id ?? Guid.Empty;
        }
    }
}
