/*
 * Decodes $HMCOM sentences: each Decode call parses the split fields into an HmcomDataSentence,
 * sets its latency from the sentence's UTC time against the arrival time or from the configured
 * fixed latency, then publishes each sensor's reading through the base strategy.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    internal class HmcomDecodeStrategy : MagneticFieldDecodeStrategy
    {
        internal const string MessageType = "HMCOM";

        public HmcomDecodeStrategy(HypermagDevice hypermagDevice, int sensorCount = 4)
            : base(hypermagDevice, MessageType, typeof(HmcomDataSentence), sensorCount)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return null;
        }

        public override void FromXElement(XElement element)
        {

        }

        public bool Decode(TimeSpan systemTime, string[] fields)
        {
            // Malformed fields throw here, so Decode either returns true or throws.
            HmcomDataSentence dataSentence = new HmcomDataSentence(systemTime, fields, null);
            dataSentence.Latency = HypermagDevice.Config.UseMessageTime
                ? LatencyFromMessageTime(systemTime, dataSentence.MessageUtc)
                : HypermagDevice.Config.Latency;

            PublishSensorsData(dataSentence, dataSentence.SensorsData);

            return true;
        }
    }
}
