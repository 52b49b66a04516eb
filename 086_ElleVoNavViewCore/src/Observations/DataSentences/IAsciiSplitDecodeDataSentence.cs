/*
 * Decodes a sentence from its split fields and raw bytes at a system time, returning a bool.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public interface IAsciiSplitDecodeDataSentence
    {
        bool Decode(TimeSpan systemTime, string[] split, byte[] data);
    }
}
