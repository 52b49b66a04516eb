/*
 * Dialog screen for picking one video channel from the service, or none, starting from the
 * VideoViewModel's current selection. The OK command closes the screen with a true result, and the
 * caller reads SelectedChannel afterwards.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ElleVo.Video.ViewModels
{
    class ChannelSelectionViewModel : Screen
    {
        private IVideoChannelService service;

        public ChannelSelectionViewModel(VideoViewModel videoVM, IVideoChannelService service)
        {
            DisplayName = "Channel Selection";
            this.service = service;
            this.SelectedChannel = videoVM.SelectedVideoChannel;
        }

        /// <summary>
        /// The first entry pairs a null channel with "None", so choosing it sets SelectedChannel to
        /// null. After it comes each channel with its Name, read from the service when enumerated.
        /// </summary>
        public IEnumerable<Tuple<VideoChannel, string>> AvailableVideoChannels
        {
            get
            {
                yield return new Tuple<VideoChannel, string>(null, "None");

                foreach (var channel in service.VideoChannels)
                    yield return Tuple.Create(channel, channel.Name);
            }
        }

        public VideoChannel SelectedChannel { get; set; }
        #region OK Command

        RelayCommand okCommand;

        public ICommand OkCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (okCommand == null)
                    okCommand = new RelayCommand((param) => Ok(), (param) => CanOk());
                return okCommand;
            }
        }


        void Ok()
        {
            // Passing true closes the dialog as accepted.
            TryClose(true);
        }

        public bool CanOk()
        {
            return true;
        }
        #endregion
    }
}
