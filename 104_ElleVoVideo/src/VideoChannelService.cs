/*
 * Keeps the list of video channels, saves it to and reads it from a Video.xml file, and raises
 * events when channels are added, removed or changed. Load reads the config-folder file if it
 * exists, otherwise the working-folder file, and each channel read is added through
 * AddEditVideoChannel. OnLoaded then starts each channel's LoadAsync on a background task, one
 * channel at a time. Every channel in the list is subscribed to ConfigChanged, so any edit to a
 * channel raises VideoChannelChanged and rewrites the config file. Unload removes the channels one
 * by one, which detaches and unloads each of them.
 */
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.VideoCommon;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ElleVo.Video
{
    [Export(typeof(IVideoChannelService))]
    class VideoChannelService : IVideoChannelService, IVideoChannelProvider, ILoadable, IFrameSourceProvider
    {
        public VideoChannelService()
        {
            // The list starts empty, so Load, Unload and the serializers can use it without null
            // checks.
            VideoChannels = new List<VideoChannel>();
        }

        #region Service Configuration

        const string DefaultFilename = "Video.xml";

        /// <summary>
        /// The same file name is used in both folders; Load prefers ConfigFilePath, and SaveConfig
        /// writes to ConfigFilePath by default.
        /// </summary>
        string WorkingFilePath => Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);
        string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, DefaultFilename);


        /// <summary>
        /// Save the configuration
        /// </summary>
        public void SaveConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }
            // A failed save is only traced and not rethrown, and ConfigurationChanged is still
            // raised afterwards, so listeners cannot tell a failed save from a successful one.
            try
            {
                XDocumentHelper.SaveDocument(filePath, new XComment("dorneTia Video"), ToXElement("Video"));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to save video channel file: " + e.Message);
            }
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// Load the configuration file
        /// </summary>
        void LoadConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }
            try
            {
                Trace.WriteLine("Loading video module from " + filePath);
                // FromXElement is passed as the callback that receives the root element named
                // "Video".
                XDocumentHelper.LoadDocument(filePath, "Video", FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to load video channel file: " + e.Message);
            }
        }

        // Serialization
        XElement ToXElement(XName name)
        {
            var xElement = new XElement(name, new XAttribute("Version", "1.0"));

            // With no channels the output is only the root element with its Version attribute;
            // FromXElement accepts this because it returns early when VideoChannels is missing.
            if (!VideoChannels.Any())
            {
                return xElement;
            }

            var childElement = new XElement("VideoChannels");
            VideoChannels.ForEach(i => childElement.Add(i.ToXElement("VideoChannel")));
            xElement.Add(childElement);

            return xElement;
        }

        /// <summary>
        /// Get configuration information from an XML element
        /// </summary>
        /// <param name="element"></param>
        void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            var video = element.Element("VideoChannels");
            if (video == null)
            {
                return;
            }
            // Each element goes through AddEditVideoChannel, so an Id already in the list only
            // renames that channel and does not add a second entry.
            foreach (var i in video.Elements("VideoChannel"))
            {
                var streamGraph = new VideoChannel();
                streamGraph.FromXElement(i);
                AddEditVideoChannel(streamGraph);
            }
        }
        #endregion

        /// <summary>
        /// The full collection of known video channels
        /// </summary>
        public IList<VideoChannel> VideoChannels { get; set; }

        #region Event Handlers

        // Notify when a video channel is changed
        void OnVideoChannelChanged(object sender, EventArgs e)
        {
            // Raises the event before saving, so handlers run even when the save fails.
            NotifyVideoChannelChanged(sender as VideoChannel);
            SaveConfig();
        }

        #endregion

        #region Camera Source and Info Management

        /// <summary>
        /// Create or update a video channel
        /// </summary>
        /// <param name="videoChannel"></param>
        public void AddEditVideoChannel(VideoChannel videoChannel)
        {
            // Channels match by Id, not by reference. A new Id is added, subscribed and announced.
            // A known Id only has its name copied onto the existing channel's Config, and no other
            // settings are merged.
            VideoChannel existingChannel = VideoChannels.FirstOrDefault(i => i.Id == videoChannel.Id);
            if (existingChannel == null)
            {
                VideoChannels.Add(videoChannel);
                videoChannel.ConfigChanged += OnVideoChannelChanged;
                NotifyVideoChannelAdded(videoChannel);
            }
            else
            {
                existingChannel.Config.Name = videoChannel.Name;
                NotifyVideoChannelChanged(videoChannel);
            }
        }

        /// <summary>
        /// Remove a video channel
        /// </summary>
        /// <param name="videoChannel"></param>
        public void RemoveVideoChannel(VideoChannel videoChannel)
        {
            // The lookup by Id decides whether anything happens; a channel whose Id is not in the
            // list is ignored.
            VideoChannel existingChannel = VideoChannels.FirstOrDefault(i => i.Id == videoChannel.Id);
            if (existingChannel != null)
            {
                VideoChannels.Remove(videoChannel);
                videoChannel.ConfigChanged -= OnVideoChannelChanged;
                NotifyVideoChannelRemoved(videoChannel);
                // Unload runs only after the event, so VideoChannelRemoved handlers still see a
                // channel that has not been unloaded.
                videoChannel.Unload();
            }
        }

        #endregion

        #region Notification Events

        public event EventHandler<EventArgs> ConfigurationChanged;
        void NotifyConfigurationChanged()
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var evt = ConfigurationChanged;
            if (evt != null)
            {
                // Unlike the other three events, this one is raised through the application
                // dispatcher's InvokeWithoutBlocking rather than called directly on the caller's
                // thread.
                Application.Current.Dispatcher.InvokeWithoutBlocking(() => evt(this, EventArgs.Empty));
            }
        }

        public event EventHandler<EventArgs<VideoChannel>> VideoChannelAdded;
        void NotifyVideoChannelAdded(VideoChannel videoChannel)
        {
            var evt = VideoChannelAdded;
            if (evt != null)
            {
                evt(this, new EventArgs<VideoChannel>(videoChannel));
            }
        }

        public event EventHandler<EventArgs<VideoChannel>> VideoChannelRemoved;
        void NotifyVideoChannelRemoved(VideoChannel videoChannel)
        {
            var evt = VideoChannelRemoved;
            if (evt != null)
            {
                evt(this, new EventArgs<VideoChannel>(videoChannel));
            }
        }

        public event EventHandler<EventArgs<VideoChannel>> VideoChannelChanged;
        private void NotifyVideoChannelChanged(VideoChannel videoChannel)
        {
            var evt = VideoChannelChanged;
            if (evt != null)
            {
                evt(this, new EventArgs<VideoChannel>(videoChannel));
            }
        }
        #endregion

        #region Module Load and Unload Service Integration

        /// <summary>
        /// Load the service which reads the saved video channels
        /// </summary>
        public void Load()
        {
            // If neither file exists, nothing is loaded and the list stays empty.
            if (File.Exists(ConfigFilePath))
            {
                LoadConfig(ConfigFilePath);
            }
            else if (File.Exists(WorkingFilePath))
            {
                LoadConfig(WorkingFilePath);
            }
        }

        /// <summary>
        /// Inform the video channel control everything has been loaded
        /// </summary>
        public void OnLoaded()
        {
            // The task is not awaited, so OnLoaded returns before any channel has finished
            // loading.
            Task.Run(LoadChannelsAsync);
        }

        async Task LoadChannelsAsync()
        {

            // Enumerates a snapshot because the list may change while a LoadAsync is awaited. Each
            // await finishes before the next channel starts.
            foreach (var vc in VideoChannels.ToArray())
            {
                await vc.LoadAsync();
            }
        }

        /// <summary>
        /// Unload the video channel service
        /// </summary>
        public void Unload()
        {
            // RemoveVideoChannel removes from VideoChannels, and changing a List while enumerating
            // it throws, so this loop walks a copy.
            foreach (var channel in VideoChannels.ToArray())
            {
                RemoveVideoChannel(channel);
            }
        }

        /// <summary>
        /// Inform the video channel we are unloaded
        /// </summary>
        public void OnUnloaded()
        {
        }
        #endregion

        #region Implementation of IFrameSourceProvider

        /// <summary>
        /// The channels are yielded lazily, so a caller enumerating this sees the list as it is at
        /// enumeration time, not at the time of the call.
        /// </summary>
        public IEnumerable<IFrameSource> FrameSources
        {
            get
            {
                foreach (var vc in VideoChannels)
                {
                    yield return vc;
                }
            }
        }
        #endregion

        #region Implementation of IVideoChannelService

        /// <summary>
        /// Unlike FrameSources, this returns a new list copy, so later adds and removes do not show
        /// up in a result already obtained.
        /// </summary>
        public IEnumerable<IVideoChannel> Channels => VideoChannels.Cast<IVideoChannel>().ToList();

        #endregion
    }
}
