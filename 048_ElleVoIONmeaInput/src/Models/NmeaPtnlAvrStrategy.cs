/*
 * Handles proprietary PTNL sentences whose second field ends in AVR. An option derives latency
 * from the sentence's own UTC time. That option is saved to and loaded from XML, defaulting to
 * false when absent. Decode publishes no observations; it forwards the parsed sentence and returns
 * true.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaPtnlAvrStrategy : NmeaStrategy
	{
		public NmeaPtnlAvrStrategy(IUniqueName parent) : base(parent, "PTNLAVR", typeof(NmeaPtnlAvr))
		{
			// Latency starts at zero and is only changed by configuration or the sentence-time
			// option.
			Latency = TimeSpan.FromMilliseconds(0);
		}

		public bool UseSentenceTime { get; set; }

		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			element.Add(new XElement("UseSentenceTime", UseSentenceTime));
			return element;
		}

		public override void FromXElement(XElement element)
		{
			base.FromXElement(element);
			UseSentenceTime = ((bool?)element.Element("UseSentenceTime")).GetValueOrDefault(false);
		}

		public override bool IsMatch(string[] fields)
		{
			// The length check guards the index into fields[1] and requires at least three fields.
			return fields.Length > 2 && fields[0].EndsWith("PTNL") && fields[1].EndsWith("AVR");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			var nmeaMessage = new NmeaPtnlAvr(systemTime, split) { Latency = Latency, Data = data };
			if (UseSentenceTime) {
				// Both values are set. The message gets the computed latency now, and the strategy
				// keeps it, so it also becomes the starting latency of the next message.
				Latency = NmeaSentence.LatencyFromMessageTime(systemTime, nmeaMessage.UtcTimeOfDay);
				nmeaMessage.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, nmeaMessage.UtcTimeOfDay);
			}

			StaleDataMonitor.PetTheDog();

			NotifyNewDataSentence(nmeaMessage);

			return true;
		}
	}
}
