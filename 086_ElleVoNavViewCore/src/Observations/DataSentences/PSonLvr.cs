/*
 * Marks the LVR sentence type; it adds no fields or decoding of its own.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("LVR")]
    public class PSonLvr : DataSentence
    {
        public PSonLvr()
        {
        }
    }
}
