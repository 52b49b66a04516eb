/*
 * Decodes one sentence from raw bytes at a given system time, returning a bool.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public interface IDecodeDataSentence
    {
        bool Decode(TimeSpan systemTime, byte[] data);
    }
}
