using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    /// <summary>
    /// Contract under which the sentence decoders are exported: a decoder says whether a split
    /// sentence is its own (by the sentence's address field) and decodes it.
    /// </summary>
    public interface INmeaStrategy : IAsciiSplitDecodeDataSentence
    {
        bool IsMatch(string[] fields);
    }
}
