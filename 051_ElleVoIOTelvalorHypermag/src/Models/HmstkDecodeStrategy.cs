/*
 * Turns the split fields of an HMSTK message into a data sentence, stamps it with a latency and
 * hands its per-sensor readings to the base class for publishing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    internal class HmstkDecodeStrategy : MagneticFieldDecodeStrategy
    {
        internal const string MessageType = "HMSTK";

        
        public HmstkDecodeStrategy(HypermagDevice hypermagDevice, int sensorCount = 4)
            :base(hypermagDevice, MessageType, typeof(HmdatDataSentence), sensorCount)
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
            HmcomDataSentence dataSentence = new HmcomDataSentence(systemTime, fields, null);
            // Latency comes from the gap between system time and the message's own UTC stamp when
            // the config asks for message time, otherwise from the fixed configured latency.
            dataSentence.Latency = HypermagDevice.Config.UseMessageTime 
                ? LatencyFromMessageTime(systemTime, dataSentence.MessageUtc) 
                : HypermagDevice.Config.Latency;

            
            PublishSensorsData(dataSentence, dataSentence.SensorsData);

            // Returns true on every path.
            return true;
        }
    }
}
