/*
 * Read access to the channel list and its add, remove and change events is kept apart from the
 * service that edits channels, loads them and saves the configuration.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;

namespace ElleVo.Video
{

    internal interface IVideoChannelProvider
    {
        IList<VideoChannel> VideoChannels { get; }

        event System.EventHandler<EventArgs<VideoChannel>> VideoChannelAdded;
        event System.EventHandler<EventArgs<VideoChannel>> VideoChannelRemoved;
        event System.EventHandler<EventArgs<VideoChannel>> VideoChannelChanged;
    }
    internal interface IVideoChannelService : IVideoChannelProvider, ILoadable
    {
        void AddEditVideoChannel(VideoChannel videoChannel);
        void RemoveVideoChannel(VideoChannel videoChannel);
        void SaveConfig(string filePath = null);
    }
}
