/*
 * Disposable source that answers a frame request within a timeout with frame references.
 */
using System;
using ElleVo.Common.VideoCommon;

namespace ElleVo.Video.Models
{
    internal interface IFrameSetProvider : IDisposable
    {
        FrameRef[] RequestFrame(IDisposable request, TimeSpan timeout);
    }
}
