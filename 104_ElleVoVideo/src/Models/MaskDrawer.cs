/*
 * Observer of synchronised frame sets that draws an overlay rectangle over each channel's region
 * of interest. Frame i is paired with channels[i], so every frame set must be no longer than the
 * channel array, or indexing throws.
 */
using MFORMATSLib;
using System;

namespace ElleVo.Video.Models
{
    class MaskDrawer : IRefObserver<MFFrame[]>
    {
        readonly VideoChannel[] channels;

        public MaskDrawer(VideoChannel[] channels) => this.channels = channels;

        public void OnCompleted() { }

        public void OnError(Exception error) { }

        public void OnNext(ref MFFrame[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                var channel = channels[i];
                var frame = value[i];

                // A new overlay is built from the channel's ROI for every frame and disposed as
                // soon as it has been applied.
                using (var overlay = FrameOverlay.Create(
                    channel.RoiW,
                    channel.RoiH,
                    channel.RoiX,
                    channel.RoiY,
                    string.Empty,
                    4))
                {
                    overlay.ApplyOverlay(frame);
                }
            }
        }
    }
}
