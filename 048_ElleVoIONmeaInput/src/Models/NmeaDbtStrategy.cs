/*
 * Turns each DBT sentence into a distance observation and an elevation observation, both derived
 * from the same depth. The distance source is a plain child. The elevation source is built by
 * ElevationDataSource.Create against the vertical CRS from Geodesy and then attached as a child.
 * Decode publishes only when the depth is valid, but it always notifies and returns true.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaDbtStrategy : NmeaStrategy
	{
		private readonly DataSource<ElevationObservation> elevationDataSource;
		private readonly DataSource<DistanceObservation> distanceDataSource;

		public NmeaDbtStrategy(IUniqueName parent) : base(parent, "DBT", typeof(NmeaDbt))
		{
			distanceDataSource = DataSource.AddChild<DistanceObservation>("Distance");
            // The CRS is passed as a lambda, so Geodesy.Instance.VerticalCrs is evaluated whenever
            // the source invokes it, not once at construction.
            elevationDataSource = ElevationDataSource.Create(Id, "Elevation", () => Geodesy.Instance.VerticalCrs, null, 5);
            // Creating the elevation source and attaching it under this strategy's data source are
            // two separate steps here.
            DataSource.AddChild(elevationDataSource);
		}

		public override bool IsMatch(string[] fields)
		{
			return fields[0].EndsWith("DBT");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			var nmeaMessage = new NmeaDbt(systemTime, split) { Latency = Latency, Data = data };

			StaleDataMonitor.PetTheDog();

			// An invalid depth publishes neither observation, so the two outputs always appear
			// together.
			if (nmeaMessage.Depth.IsValid) {
				elevationDataSource.Publish(new ElevationObservation(nmeaMessage.ActualSystemTime,
																	 nmeaMessage.Depth.Inverse()));
				distanceDataSource.Publish(new DistanceObservation(nmeaMessage.ActualSystemTime, nmeaMessage.Depth));
			}

			NotifyNewDataSentence(nmeaMessage);

			return true;
		}
	}
}
