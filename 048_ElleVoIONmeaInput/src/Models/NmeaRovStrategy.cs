/*
 * Decodes ROV sentences into heading, pitch-roll, elevation and altitude observations, with
 * lengths parsed in a configurable unit. The unit is saved to XML as LengthUnit. It is restored
 * from that element or from a numeric UoM code, and the code takes precedence when present. Decode
 * publishes all four observations for every sentence, stamps them with the message's
 * ActualSystemTime, forwards the message and returns true.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaRovStrategy : NmeaStrategy
	{
		private readonly DataSource<HeadingObservation> headingDataSource;
		private readonly DataSource<PitchRollObservation> pitchRollDataSource;
		private readonly DataSource<ElevationObservation> elevationDataSource;
		private readonly DataSource<DistanceObservation> altitudeDataSource;

		public NmeaRovStrategy(IUniqueName parent) : base(parent, "ROV", typeof(NmeaRov))
		{
			// Metres is the unit used until configuration says otherwise.
			LengthUnit = LengthUnit.Metre;

			headingDataSource = DataSource.AddChild<HeadingObservation>("HeadingObservation", "Heading");
            // Like the DBT strategy, the elevation source is built by ElevationDataSource.Create
            // with a lambda for the current vertical CRS and then attached as a child.
            elevationDataSource = ElevationDataSource.Create(Id, "ElevationObservation", () => Geodesy.Instance.VerticalCrs, null, 5);
            DataSource.AddChild(elevationDataSource);
			pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRollObservation", "Pitch-Roll");
			altitudeDataSource = DataSource.AddChild<DistanceObservation>("AltitudeObservation", "Altitude");
		}

		public override XElement ToXElement(XName name)
		{
			var xElement = base.ToXElement(name);
			xElement.Add(new XElement("LengthUnit", LengthUnit));
			return xElement;
		}

		public override void FromXElement(XElement xElement)
		{
			base.FromXElement(xElement);
			// The current unit is passed as the second argument when reading the LengthUnit
			// element.
			LengthUnit = xElement.GetElementValue("LengthUnit", LengthUnit);
			// When a UoM integer is present, it is cast to LengthUoMCode and converted, overriding
			// whatever was read from LengthUnit just above.
			var uom = (int?) xElement.Element("UoM");
			if (uom != null) {
				LengthUnit = LengthUnits.ToLengthUnit((LengthUoMCode) uom);
			}
		}

		public LengthUnit LengthUnit { get; set; }

		public override bool IsMatch(string[] fields)
		{
			return fields[0].EndsWith("ROV");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			// The unit is handed to the parser, so changing LengthUnit alters how later sentences'
			// lengths are read.
			var nmeaMessage = new NmeaRov(systemTime, split, LengthUnit) { Latency = Latency, Data = data };

			StaleDataMonitor.PetTheDog();

			headingDataSource.Publish(new HeadingObservation(nmeaMessage.ActualSystemTime, nmeaMessage.Heading));
			pitchRollDataSource.Publish(new PitchRollObservation(nmeaMessage.ActualSystemTime, nmeaMessage.Pitch,
																 nmeaMessage.Roll));
			// Elevation is the depth passed through Inverse, while altitude is published as
			// parsed.
			elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																 nmeaMessage.Depth.Inverse()));
			altitudeDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime, nmeaMessage.Altitude));

			NotifyNewDataSentence(nmeaMessage);
			return true;
		}
	}
}
