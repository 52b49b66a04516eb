/*
 * Builds and starts the frame-set provider for a group of channels. It requires at least one
 * channel, and every channel must share the first one's media source. File sources get a
 * FileSyncPlayer with playback controls, and any other source gets a plain SyncPlayer. Both
 * branches start the player, initialise recording and attach a MaskDrawer, in that order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Video.Models
{
    static class SyncPlayerFactory
    {
        public static async Task<IFrameSetProvider> CreateAsync(
            VideoChannel[] configs,
            RecordingInitConfig recordingConfig)
        {
            // An empty array throws here, and a null array throws from Any itself.
            if (!configs.Any())
                throw new Exception("Channels Required");

            var mainChannel = configs.FirstOrDefault();

            if (configs.Length > 1)
            {
                foreach (var config in configs.Skip(1))
                {
                    // Comparing against the first channel is enough, because equal sources are
                    // transitive.
                    if (config.Config.MediaConfig.Source != mainChannel.Config.MediaConfig.Source)
                        throw new Exception("All Channels must come from same source type");
                }
            }
            if (mainChannel.Config.MediaConfig.Source == MediaSource.File)
            {
                var syncPlayer = new FileSyncPlayer();
                await syncPlayer.StartAsync(configs);
                syncPlayer.InitializeRecording(recordingConfig);
                syncPlayer.Subscribe(new MaskDrawer(configs));
                return syncPlayer;
            }
            else
            {

                var syncPlayer = new SyncPlayer();
                await syncPlayer.StartAsync(configs);
                syncPlayer.InitializeRecording(recordingConfig);
                syncPlayer.Subscribe(new MaskDrawer(configs));
                return syncPlayer;
            }

        }
    }
}
