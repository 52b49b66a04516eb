/*
 * Turns one received record into a TSS1 sentence: the bytes are read as ASCII text, and only text
 * starting with a colon is built into a sentence, tagged with latency and the raw bytes, and
 * published.
 */
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Decodes the colon-prefixed ASCII TSS1 line; other lines are not counted.
    /// </summary>
    public class Tss1Strategy : TssStrategy
    {
        public Tss1Strategy(IUniqueName parent) :
            base(parent, "TSS1", typeof(Tss1DataSentence))
        {
        }

        public override TssMessageType MessageType => TssMessageType.TSS1;

        public override bool Decode(System.TimeSpan systemTime, byte[] data)
        {
            var st = Encoding.ASCII.GetString(data, 0, data.Length);
            if (st.StartsWith(":"))
            {
                var dataSentence = new Tss1DataSentence(systemTime, st)
                {
                    Latency = this.Latency,
                    Data = data,
                };

                NotifyNewDataSentence(dataSentence);
                return true;
            }

            // An empty record, or one without the leading colon, publishes nothing and reports
            // false to the caller.
            return false;
        }
    }
}
