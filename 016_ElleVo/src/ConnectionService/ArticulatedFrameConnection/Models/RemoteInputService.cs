/*
 * Input service that keeps the frame it was given; starting or stopping it completes at once
 * without doing any work of its own.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    class RemoteInputService : ArticulatedFrameInputService {
        private readonly ArticulatedFrame articulatedFrame;

        public RemoteInputService(ArticulatedFrame articulatedFrame) {
            this.articulatedFrame = articulatedFrame;
        }

        public override Task StartAsync(CancellationToken cancellationToken) {
            return Task.CompletedTask;
        }

        public override Task StopAsync(CancellationToken cancellationToken) {
            return Task.CompletedTask;
        }
    }
}
