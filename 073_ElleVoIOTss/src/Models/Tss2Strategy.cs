/*
 * Turns one received record into a TSS2 sentence: the bytes are read as ASCII text, and only text
 * starting with a colon is built into a sentence, tagged with latency and the raw bytes, and
 * published.
 */
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Decodes the colon-prefixed ASCII TSS2 line; other lines are not counted.
    /// </summary>
    public class Tss2Strategy : TssStrategy
    {
        public Tss2Strategy(IUniqueName parent) :
            base(parent, "TSS2", typeof(Tss2DataSentence))
        {
        }

        public override TssMessageType MessageType => TssMessageType.TSS2;

        public override bool Decode(System.TimeSpan systemTime, byte[] data)
        {
            var st = Encoding.ASCII.GetString(data, 0, data.Length);
            if (st.StartsWith(":"))
            {
                var dataSentence = new Tss2DataSentence(systemTime, st)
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
