/*
 * Guidance object made of an ordered list of segments, with a lookup of a segment's index and a
 * lookup by index that does not throw.
 */
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.NavViewCore.Guidance {
    public interface IGuidanceRoute : IGuidanceObject {
        IList<ISegment> Segments { get; }

        int IndexOf(ISegment segment);

        /// <summary>
        /// No Exceptions.
        /// </summary>
        ISegment SegmentAtOrDefault(int index);

    }
}
