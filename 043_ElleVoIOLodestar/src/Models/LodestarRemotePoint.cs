/*
 * Keeps one remote point's configuration and writes its lever arms, mounting angles and filters to
 * the device through ILodestarIO. Each device reply is parsed back into the stored config, so
 * after ApplyConfigAsync the config holds what the device reported rather than only what was
 * requested.
 */
using System.Threading.Tasks;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Models
{
    class LodestarRemotePoint : BindableObject
    {
        private LodestarRemotePointConfig config;
        private ILodestarIO io;

        public LodestarRemotePoint(LodestarRemotePointConfig config, ILodestarIO io)
        {
            this.io = io;
            this.config = config;
        }

        public void UpdateConfig(LodestarRemotePointConfig configIn)
        {
            // Stores a new config built from configIn, not configIn itself, so later changes to
            // the caller's object are not seen here.
            config = new LodestarRemotePointConfig(configIn);
        }

        public LodestarRemotePointConfig Config => config;

        private async Task SetLeverArmsAsync()
        {
            var reply = await io.SendCommandAndGetReplyAsync(config.GetLeverArmString());
            config.ParseMessage(reply.SplitMessage());
        }

        private async Task SetMountingAnglesAsync()
        {
            var reply = await io.SendCommandAndGetReplyAsync(config.GetMountingAngleString());
            config.ParseMessage(reply.SplitMessage());
        }

        private async Task SetFiltersAsync()
        {
            var reply = await io.SendCommandAndGetReplyAsync(config.GetFilterString());
            config.ParseMessage(reply.SplitMessage());
        }

        public async Task ApplyConfigAsync(LodestarRemotePointConfig configIn)
        {
            // Replies below are parsed into this fresh copy, not into configIn.
            config = new LodestarRemotePointConfig(configIn);

            // Points with Id "0" skip the lever arm and mounting angle commands; filters are still
            // sent for every point.
            if (CanChangeLAMA)
            {
                await SetLeverArmsAsync();
                await SetMountingAnglesAsync();
            }

            await SetFiltersAsync();

            UpdateConfig(config);
        }

        public bool CanChangeLAMA => config.Id != "0";

        public string Id => config.Id;

    }
}
