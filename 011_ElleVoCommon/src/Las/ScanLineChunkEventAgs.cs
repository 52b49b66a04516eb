/*
 * Carries to Waterfall's event handlers the ScanLineChunk that was added or dropped.
 */
using System;

namespace ElleVo.Common.Las
{
    public class ScanLineChunkEventAgs : EventArgs
    {
        public ScanLineChunkEventAgs(ScanLineChunk scanLineChunk)
        {
            ScanLineChunk = scanLineChunk;
        }

        public ScanLineChunk ScanLineChunk { get; }
    }
}
