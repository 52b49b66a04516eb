/*
 * Feeds elevation values into a child data source named Elevation under the given parent. Publish
 * drops invalid elevations. When the config's UseCustomErrors is set, Publish replaces the
 * supplied sigma with the configured SigmaElevation before publishing. Config also serializes to
 * and from XML, and UpdateConfig swaps in the given instance itself.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations
{
	public class ElevationPublisher : IObservationPublisher, IDisposable
	{
		private const string ElevationPublisherUniqueName = "Elevation";

		public ElevationPublisher(DataSource parentDataSource)
		{
			Config = new ElevationPublisherConfig();
			this.inputDataSource = parentDataSource.AddChild<ElevationObservation>(ElevationPublisherUniqueName, ElevationPublisherUniqueName);
			parentDataSource.AddChild(this.inputDataSource);
			
			UpdateConfig(Config);
		}

		public XElement ToXElement(XName name)
		{
			return Config.ToXElement(name);
		}

		public void FromXElement(XElement element)
		{
			// A null element leaves the current config unchanged.
			if (element == null) return;
			Config.FromXElement(element);
		}

		public ElevationPublisherConfig Config { get; private set; }

		internal void UpdateConfig(ElevationPublisherConfig config)
		{
			Config = config;
		}

		private Length GetSigmaElevation(Length value)
		{
			if (!Config.UseCustomErrors) return value;
			return Config.SigmaElevation;
		}

		public void Publish(TimeSpan systemTime, Length elevation, Length sigmaElevation)
		{
			if (!elevation.IsValid) return;
			var obs = new ElevationObservation(systemTime, elevation, GetSigmaElevation(sigmaElevation));
			this.inputDataSource.Publish(obs);
		}

		public void Publish(TimeSpan systemTime, Length elevation)
		{
			if (!elevation.IsValid) return;
			// Without a sigma, Length.Empty is passed on, so the observation carries an empty
			// sigma unless custom errors supply one.
			Publish(systemTime, elevation, GetSigmaElevation(Length.Empty));
		}

		public void Dispose()
		{
		}

		private readonly DataSource<ElevationObservation> inputDataSource;
	}
}
