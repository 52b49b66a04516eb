using System.Collections.Generic;
using ElleVo.Common.Las.Core;

namespace ElleVo.Common.Las
{
    /// <summary>
    /// A block of consecutive waterfall scan lines, oldest first, handed on once it is full.
    /// </summary>
    public class ScanLineChunk
    {
        public ScanLineChunk(IList<ILasWaterfallLine> scanLines)
        {
            ScanLines = scanLines;
        }

        public IList<ILasWaterfallLine> ScanLines { get; }
    }
}
