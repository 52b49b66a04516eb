/*
 * Describes a video channel: a stable id, the source it plays from, and an optional
 * region-of-interest rectangle.
 */
using System;

namespace ElleVo.Video
{
    internal interface IVideoChannel
    {
        Guid Id { get; }
        IPlaybackWrapper GetPlaybackWrapper();

        bool ShowRegionOfInterest { get; }

        int RoiX { get; }

        int RoiY { get; }
        int RoiH { get; }
        int RoiW { get; }

    }
}
