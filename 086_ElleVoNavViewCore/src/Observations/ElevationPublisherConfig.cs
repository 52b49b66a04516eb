/*
 * Settings for ElevationPublisher: the expected update rate, whether to override sigma, and the
 * override value, with XML round-tripping and value equality.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
	public class ElevationPublisherConfig : IEquatable<ElevationPublisherConfig>
	{
		public ElevationPublisherConfig()
		{
			ExpectedUpdateFrequency = 1.0;
			UseCustomErrors = false;
			SigmaElevation = Length.Empty;
		}

		public ElevationPublisherConfig(ElevationPublisherConfig other)
		{
			ExpectedUpdateFrequency = other.ExpectedUpdateFrequency;
			UseCustomErrors = other.UseCustomErrors;
			SigmaElevation = other.SigmaElevation;
		}

		public double ExpectedUpdateFrequency { get; set; }
		public bool UseCustomErrors { get; set; }
		public Length SigmaElevation { get; set; }

		public XElement ToXElement(XName name)
		{
			return new XElement(name,
				new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency),
				new XElement("UseCustomErrors", UseCustomErrors),
				SigmaElevation.ToXElement("SigmaElevation"));
		}

		/// <summary>
		/// Each field is read independently, and a missing element keeps the current value. Reading
		/// a partial element over the defaults therefore fills in only the fields present. For the
		/// double and the bool, an absent child casts to null and falls through to the ?? branch.
		/// </summary>
		public void FromXElement(XElement element)
		{
			ExpectedUpdateFrequency = (double?) element.Element("ExpectedUpdateFrequency") ?? ExpectedUpdateFrequency;
			UseCustomErrors = (bool?) element.Element("UseCustomErrors") ?? UseCustomErrors;
			SigmaElevation = (Length?) element.Element("SigmaElevation") ?? SigmaElevation;
		}

		/// <summary>
		/// Compares the frequency through the EQ extension rather than ==, and compares the flag
		/// and the sigma with ==.
		/// </summary>
		public bool Equals(ElevationPublisherConfig other)
		{
			return ExpectedUpdateFrequency.EQ(other.ExpectedUpdateFrequency) 
					&& UseCustomErrors == other.UseCustomErrors 
					&& SigmaElevation == other.SigmaElevation;
		}
	}
}
