/*
 * Decodes ASCII TSS3 sentences that begin with a colon and forwards each parsed sentence. It also
 * publishes the sentence's remote heave as a HeaveObservation tagged "Remote", which matches the
 * observation type the constructor registers.
 */
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Tss.Models
{
    public class Tss3Strategy : TssStrategy
    {
        public Tss3Strategy(IUniqueName parent) :
            base(parent, "TSS3", typeof(Tss3DataSentence))
        {
            DataSource.AddObservationType(typeof(HeaveObservation), "Remote");
        }

        public override TssMessageType MessageType => TssMessageType.TSS3;

        /// <summary>
        /// When the text does not start with a colon, this returns false and does nothing else.
        /// Otherwise the sentence is notified first and the heave observation is published after
        /// it.
        /// </summary>
        public override bool Decode(System.TimeSpan systemTime, byte[] data)
        {
            var st = Encoding.ASCII.GetString(data, 0, data.Length);
            if (st.StartsWith(":"))
            {
                var dataSentence = new Tss3DataSentence(systemTime, Encoding.ASCII.GetString(data, 0, data.Length))
                {
                    Latency = this.Latency,
                    Data = data,
                };

                NotifyNewDataSentence(dataSentence);
                DataSource.PublishObservation(new HeaveObservation(systemTime, dataSentence.RemoteHeave){Tag="Remote"});

                return true;
            }

            return false;
        }
    }
}
