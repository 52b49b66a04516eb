/*
 * Handles HDT heading sentences and holds a configurable heading sigma. The sigma is written to
 * and read from XML alongside the base settings, and is copied onto every parsed message. Decode
 * publishes no observations itself: it resets the stale-data monitor, forwards the message and
 * returns true.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Angle = ElleVo.Common.Units.Angle;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaHdtStrategy : NmeaStrategy, IHaveSigmaHeading
	{
		public NmeaHdtStrategy(IUniqueName parent) : base(parent, "HDT", typeof(NmeaHdt))
		{
			// The sigma starts at zero radians until configuration supplies one.
			SigmaHeading = Angle.FromRadians(0.0);
		}

		public override XElement ToXElement(XName name)
		{
			var xElement = base.ToXElement(name);
			xElement.Add(SigmaHeading.ToXElement("SigmaHeading"));
			return xElement;
		}

		public override void FromXElement(XElement xElement)
		{
			base.FromXElement(xElement);
			// When no SigmaHeading element exists, the value becomes new Angle(0, 0) rather than
			// keeping the current sigma.
			SigmaHeading = (xElement.Element("SigmaHeading") != null)
				? new Angle(xElement.Element("SigmaHeading"))
				: new Angle(0, 0);
		}

		public Angle SigmaHeading { get; set; }

        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("HDT");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // The sigma is read per sentence, so a change to the property applies from the next
            // decoded message.
            var nmeaMessage = new NmeaHdt(systemTime, split) { Latency = Latency, Data = data, SigmaHeading = SigmaHeading };

            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(nmeaMessage);

            return true;
        }
	}
}
