using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Common.VideoCommon
{
    /// <summary>
    /// A source of video frames that can also grab the screen and read QR codes.
    /// </summary>
    public interface IFrameSource
    {
        Guid Id { get; }

        string Name { get; }

        bool IsActive { get; }

        /// <summary>
        /// timeout limits how long to wait for a frame.
        /// </summary>
        Frame GetFrame(TimeSpan timeout);

        Task<Frame> GetFrameAsync(TimeSpan timeout);
        string GetQr();

        bool ScreenGrab();

        QrResult GetQrResult();
    }
}
