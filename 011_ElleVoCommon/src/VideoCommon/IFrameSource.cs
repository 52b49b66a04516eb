/*
 * Declares what a video source offers: identity, an active flag, synchronous and awaitable frame
 * reads bounded by a timeout, and QR and screen-grab calls. FrameSourceNone answers every call
 * with an empty result: Guid.Empty, the name "None", inactive, no frame, an empty QR string, false
 * and a null QR result.
 */
using System.Threading.Tasks;

namespace ElleVo.Common.VideoCommon
{
    //Interface for frame sources of any type. 
    public partial interface IFrameSource
    {
            System.Guid Id { get; }
            string Name { get; }
            bool IsActive { get; }
            Frame GetFrame(System.TimeSpan timeout);
            Task<Frame> GetFrameAsync(System.TimeSpan timeout);
            string GetQr();
            bool ScreenGrab();
            QrResult GetQrResult();
    }

    //Used for instance where user or instance does not need video. 
    public class FrameSourceNone : IFrameSource
    {
            public System.Guid Id => System.Guid.Empty;
            public string Name => "None";
            public bool IsActive => false;
            public Frame GetFrame(System.TimeSpan timeout) => null;
            public string GetQr() => string.Empty;
            public bool ScreenGrab() => false;
            public QrResult GetQrResult() => null;
            /// <summary>
            /// Returns an already completed task holding null, so awaiting it neither waits nor
            /// throws, and callers see the same null as from GetFrame.
            /// </summary>
            public Task<Frame> GetFrameAsync(System.TimeSpan timeout) => Task.FromResult<Frame>(null);
    }
}
