/*
 * Turns each DBS sentence into two published observations: a depth below surface, and a seafloor
 * elevation obtained from that same depth through Inverse. The constructor registers both outputs
 * as children of the inherited data source. IsMatch selects sentences by the end of their first
 * field. Decode parses the sentence, publishes, and then hands the parsed sentence on. Only one
 * depth unit is used per sentence, tried in the order metres, feet, fathoms.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	/// <summary>
	/// The MEF Export attribute lets composition discover this class as an INmeaStrategy.
	/// </summary>
	[Export(typeof(INmeaStrategy))]
	public class NmeaDbsStrategy : NmeaStrategy
	{

		private readonly DataSource<DistanceObservation> depthBelowSurfaceDataSource;
		private readonly DataSource<ElevationObservation> elevationDataSource;

		public NmeaDbsStrategy(IUniqueName parent) : base(parent, "DBS", typeof(NmeaDbs))
		{
			depthBelowSurfaceDataSource = DataSource.AddChild<DistanceObservation>("DepthBelowSurface",
																				   "Depth Below Surface");
			elevationDataSource = DataSource.AddChild<ElevationObservation>("SeafloorElevation",
																			"Seafloor Elevation");
		}

		public override bool IsMatch(string[] fields)
		{
			// Matching on the end of the first field accepts any talker prefix, so first fields
			// ending in SDDBS or IIDBS both match; at least one field must be present.
			return fields[0].EndsWith("DBS");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			var nmeaMessage = new NmeaDbs(systemTime, split) { Latency = Latency, Data = data };

			// The monitor is reset before the validity checks, so a sentence with no usable depth
			// still counts as fresh input.
			StaleDataMonitor.PetTheDog();
			// The first present and valid reading wins. If metres is valid, feet and fathoms are
			// ignored even when present. If none is valid, nothing is published, but the sentence
			// is still forwarded and true is returned.
			if (nmeaMessage.DepthMetres.HasValue && nmeaMessage.DepthMetres.Value.IsValid) {
				depthBelowSurfaceDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																			nmeaMessage.DepthMetres.Value));
				// Both observations carry the message's ActualSystemTime rather than the raw
				// systemTime argument.
				elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.DepthMetres.Value.Inverse()));
			} else if (nmeaMessage.DepthFeet.HasValue && nmeaMessage.DepthFeet.Value.IsValid) {
				depthBelowSurfaceDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																			nmeaMessage.DepthFeet.Value));
				elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.DepthFeet.Value.Inverse()));
			} else if (nmeaMessage.DepthFathoms.HasValue && nmeaMessage.DepthFathoms.Value.IsValid) {
				depthBelowSurfaceDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																			nmeaMessage.DepthFathoms.Value));
				elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.DepthFathoms.Value.Inverse()));
			}

			NotifyNewDataSentence(nmeaMessage);

			return true;
		}
	}
}
