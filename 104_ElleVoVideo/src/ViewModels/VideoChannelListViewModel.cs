/*
 * Manages the video channels held by IVideoChannelService, with one VideoChannelViewModel per
 * channel. Add registers a new channel with the service at once and records it in addedChannels.
 * Remove deletes the channel and persists the change immediately after confirmation.
 * SaveChangesAsync saves each new or edited channel, persists the service configuration and then
 * forgets addedChannels. RevertChanges reverts every editor, unregisters the channels added since
 * the last save and drops editors whose channel the service no longer holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Video.Models;
using ElleVo.Common.Commands;

namespace ElleVo.Video.ViewModels
{
    class VideoChannelListViewModel : SaveableScreenAsync
    {
        private readonly IVideoChannelService service;

        /// <summary>
        /// Holds the channels added since the last save or revert. RevertChanges removes exactly
        /// these from the service, and SaveChangesAsync clears the list so saved channels survive
        /// later reverts.
        /// </summary>
        private readonly List<VideoChannel> addedChannels = new List<VideoChannel>();

        public VideoChannelListViewModel(
            IVideoChannelService service,
            DialogButtons buttons = DialogButtons.OKCancel | DialogButtons.Apply)
            : base(buttons)
        {
            DisplayName = "Video Channel Configuration";
            this.service = service;

            VideoChannelVMs = new ObservableCollection<VideoChannelViewModel>();
            foreach (VideoChannel vc in service.VideoChannels)
            {
                VideoChannelVMs.Add(new VideoChannelViewModel(vc, service));
            }

            if (VideoChannelVMs.Any())
            {
                SelectedVideoChannelVM = VideoChannelVMs.First();
            }
        }

        public bool ShowControls
        {
            get => VideoModule.ShowVideoControls;
        }

        public ObservableCollection<VideoChannelViewModel> VideoChannelVMs { get; set; }

        private VideoChannelViewModel selectedVideoChannelVM;

        public VideoChannelViewModel SelectedVideoChannelVM
        {
            get => selectedVideoChannelVM;
            set
            {
                selectedVideoChannelVM = value;
                NotifyOfPropertyChange(() => SelectedVideoChannelVM);
            }
        }

        private AsyncDelegateCommand addCommand;

        public ICommand AddCommand =>
            addCommand ?? (addCommand = new AsyncDelegateCommand(AddAsync, CanAdd));

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public Task AddAsync()
        {
            var vc = new VideoChannel();
            VideoChannelViewModel lastVm = VideoChannelVMs.LastOrDefault();
            if (lastVm != null)
            {
                // A new channel after the first takes its config from CreateNext, applied to the
                // last listed channel's config. With an empty list it keeps whatever config new
                // VideoChannel() gives it.
                VideoChannelConfig config = VideoChannelConfig.CreateNext(lastVm.VideoChannel.Config);
                vc.UpdateConfig(config);
            }

            // Registering with the service right away keeps service.VideoChannels.Count in step
            // with VideoChannelVMs.Count, which HasChanges compares.
            service.AddEditVideoChannel(vc);
            addedChannels.Add(vc);
            var vm = new VideoChannelViewModel(vc, service);
            VideoChannelVMs.Add(vm);
            SelectedVideoChannelVM = vm;
            return Task.CompletedTask;
        }

        private RelayCommand removeCommand;

        public ICommand RemoveCommand =>
            removeCommand ?? (removeCommand = new RelayCommand(param => Remove(), param => CanRemove()));

        public bool CanRemove()
        {
            // Removal needs a selected channel whose editor is not the active screen, and a
            // supervisor user.
            return SelectedVideoChannelVM != null &&
                   !SelectedVideoChannelVM.IsActive &&
                   Security.IsSupervisor;
        }

        public void Remove()
        {
            if (MessageBox.Show(
                    "Delete this video channel?",
                    "Warning",
                    MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The removal is persisted right here, so cancelling the dialog later does not
                // bring the channel back.
                service.RemoveVideoChannel(SelectedVideoChannelVM.VideoChannel);
                addedChannels.Remove(SelectedVideoChannelVM.VideoChannel);
                VideoChannelVMs.Remove(SelectedVideoChannelVM);
                service.SaveConfig();
            }
        }

        public override bool HasChanges()
        {
            // if there are any new channels or any channels with changed config
            if (VideoChannelVMs.Any(i => i.HasChanges()))
            {
                return true;
            }

            if (service.VideoChannels.Count != VideoChannelVMs.Count)
            {
                return true;
            }

            return false;
        }

        public override async Task SaveChangesAsync()
        {
            foreach (VideoChannelViewModel vm in VideoChannelVMs)
            {
                VideoChannel dbo =
                    service.VideoChannels.FirstOrDefault(i => i.Id == vm.VideoChannel.Id);

                // A channel is saved when the service has no channel with its Id, or when its
                // editor reports changes; unchanged known channels are skipped. Each
                // vm.SaveChangesAsync also calls service.SaveConfig itself.
                if (dbo == null || vm.HasChanges())
                {
                    await vm.SaveChangesAsync();
                    service.AddEditVideoChannel(vm.VideoChannel);
                }
            }

            service.SaveConfig();
            // The list is cleared only after saving, so these channels are no longer undone by a
            // later RevertChanges.
            addedChannels.Clear();
        }

        public override void RevertChanges()
        {
            VideoChannelVMs.ToList().ForEach(i => i.RevertChanges());

            foreach (VideoChannel added in addedChannels)
            {
                service.RemoveVideoChannel(added);
            }
            addedChannels.Clear();

            // Drops editors whose channel is no longer in the service. After a removal, i-- makes
            // the loop retry the same index. Example: with A, B and C listed and B gone, C shifts
            // to index 1 and is still checked.
            for (int i = 0; i < VideoChannelVMs.Count; i++)
            {
                VideoChannelViewModel vm = VideoChannelVMs[i];
                VideoChannel vc = service.VideoChannels.FirstOrDefault(o => o.Id == vm.VideoChannel.Id);
                if (vc == null)
                {
                    VideoChannelVMs.Remove(vm);
                    i--;
                }
            }
        }
    }
}
