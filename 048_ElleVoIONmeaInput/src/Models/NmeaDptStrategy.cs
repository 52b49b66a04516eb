/*
 * Splits a DPT sentence into up to four distance observations: depth below transducer, offset to
 * transducer, maximum range scale and water depth. It also derives a seafloor elevation. Each
 * value is checked and published on its own, so a sentence with only some valid fields still
 * publishes those. The elevation is tied to water depth, not to depth below transducer. Whatever
 * is valid, the stale-data monitor is reset, the parsed sentence is forwarded and Decode returns
 * true.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaDptStrategy : NmeaStrategy
	{

		private readonly DataSource<DistanceObservation> depthBelowTdcrDataSource;
		private readonly DataSource<DistanceObservation> offsetToTdcrDataSource;
		private readonly DataSource<DistanceObservation> waterDepthDataSource;
		private readonly DataSource<DistanceObservation> maxRangeScaleDataSource;
		private readonly DataSource<ElevationObservation> elevationDataSource;

		public NmeaDptStrategy(IUniqueName parent) : base(parent, "DPT", typeof(NmeaDpt))
		{
			depthBelowTdcrDataSource = DataSource.AddChild<DistanceObservation>("DepthBelowDucer",
																				"Depth Below Transducer");
			offsetToTdcrDataSource = DataSource.AddChild<DistanceObservation>("OffsetToDucer",
																			  "Offset to Transducer");
			waterDepthDataSource = DataSource.AddChild<DistanceObservation>("WaterDepth", "Water Depth");
			maxRangeScaleDataSource = DataSource.AddChild<DistanceObservation>("MaximumRangeScale",
																			   "Maximum Range Scale");
			elevationDataSource = DataSource.AddChild<ElevationObservation>("SeafloorElevation",
																			"Seafloor Elevation");
		}

		public override bool IsMatch(string[] fields)
		{
			return fields[0].EndsWith("DPT");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			var nmeaMessage = new NmeaDpt(systemTime, split) { Latency = Latency, Data = data };

			// Resetting here, before any check, keeps the input alive even when every field is
			// invalid.
			StaleDataMonitor.PetTheDog();

			// Every observation is stamped with the message's ActualSystemTime, so all values from
			// one sentence share a time.
			if (nmeaMessage.DepthBelowTdcr.IsValid) {
				depthBelowTdcrDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																		 nmeaMessage.DepthBelowTdcr));
			}

			if (nmeaMessage.OffsetToTdcr.IsValid) {
				offsetToTdcrDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																	   nmeaMessage.OffsetToTdcr));
			}

			if (nmeaMessage.MaxRangeScale.IsValid) {
				maxRangeScaleDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																		nmeaMessage.MaxRangeScale));
			}

			// Elevation is published only alongside a valid water depth. A sentence with a valid
			// depth below transducer but no valid water depth yields no elevation.
			if (nmeaMessage.WaterDepth.IsValid) {
				waterDepthDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.WaterDepth));
				elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.WaterDepth.Inverse()));
			}

			NotifyNewDataSentence(nmeaMessage);

			return true;
		}
	}
}
