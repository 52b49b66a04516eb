/*
 * Decodes colon-prefixed ASCII sentences into TssCustomDataSentence objects and forwards them. The
 * constructor registers a remote HeaveObservation type, but Decode itself publishes no
 * observation.
 */
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Tss.Models
{
    public class TssCustomStrategy : TssStrategy
    {
        public TssCustomStrategy(IUniqueName parent) :
            base(parent, "TSSCustom", typeof(TssCustomDataSentence))
        {
            DataSource.AddObservationType(typeof(HeaveObservation), "Remote");
        }

        public override TssMessageType MessageType => TssMessageType.Custom;

        /// <summary>
        /// Returns true for any text starting with a colon and false otherwise, with no other
        /// validation at this level.
        /// </summary>
        public override bool Decode(System.TimeSpan systemTime, byte[] data)
        {
            var st = Encoding.ASCII.GetString(data, 0, data.Length);
            if (st.StartsWith(":"))
            {
                var dataSentence = new TssCustomDataSentence(systemTime, Encoding.ASCII.GetString(data, 0, data.Length))
                {
                    Latency = this.Latency,
                    Data = data,
                };

                NotifyNewDataSentence(dataSentence);
                return true;
            }

            return false;
        }
    }
}
