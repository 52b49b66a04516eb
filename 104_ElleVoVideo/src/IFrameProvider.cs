/*
 * Contract for a disposable source that hands out its current frame references.
 */
using System;
using ElleVo.Common.VideoCommon;

namespace ElleVo.Video
{
    public interface IFrameProvider : IDisposable
    {
        FrameRef[] GetFrameRefs();
    }
}
