/*
 * Decodes $HMDAT sentences: Decode turns the split fields into an HmdatDataSentence, takes its
 * latency either from the message UTC time and the arrival time or from the fixed configured
 * value, and hands the per-sensor readings to the base strategy for publishing.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    internal class HmdatDecodeStrategy : MagneticFieldDecodeStrategy
    {
        internal const string MessageType = "HMDAT";

        public HmdatDecodeStrategy(HypermagDevice hypermagDevice, int sensorCount = 4)
            : base(hypermagDevice, MessageType, typeof(HmdatDataSentence), sensorCount)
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
            // A short sentence or unparsable field throws here; otherwise Decode returns true.
            HmdatDataSentence dataSentence = new HmdatDataSentence(systemTime, fields, null);
            dataSentence.Latency = HypermagDevice.Config.UseMessageTime
                ? LatencyFromMessageTime(systemTime, dataSentence.MessageUtc)
                : HypermagDevice.Config.Latency;

            PublishSensorsData(dataSentence, dataSentence.SensorsData);

            return true;
        }
    }
}
