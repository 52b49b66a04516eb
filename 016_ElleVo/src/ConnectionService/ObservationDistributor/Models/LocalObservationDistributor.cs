/*
 * Runs the local side of observation distribution by collecting observations from configured
 * real-time data sources and queueing them for network publishing. Applying a config disposes the
 * previous collector. If the config is enabled, it builds a new collector over the data sources
 * whose ids the base config lists, throttled by the minimum sample interval. Each reported
 * observation goes into the publishing service's bounded channel, whose reader is exposed for the
 * network side. Collection starts only once Load or UpdateConfig applies a config.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Aggregator;
using ElleVo.ResourceLibrary.Fonts;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class LocalObservationDistributor :
		ObservationDistributor
	{
		internal const string SerializationTypeName = "LocalObservationDistributor";

		public LocalObservationDistributor(LocalConfig config, ILogger<Models.ObservationDistributor> logger)
			: base(config.BaseConfig, logger)
		{
			LocalConfig = config;
			ConnectionViewModelFactory = new LocalViewModelFactory(this);
			PublishingService = new ObservationPublishingService(logger);
		}

		public override bool IsLocal => true;

		public override bool IsUpdated => LocalConfig.IsUpdated;

		public LocalConfig LocalConfig { get; private set; }

		public ObservationPublishingService PublishingService { get; }

		internal override string GetSerializationTypeName() => SerializationTypeName;

		public override XElement ToNetworkXElement(XName name)
		{
			// The network form carries only the base config, tagged as an observation distributor,
			// while ToXElement saves the full local config with its own type name.
			var element = LocalConfig.BaseConfig.ToXElement(name);
			element.Add(new XAttribute("Type", "ObservationDistributor"));
			return element;
		}

		public override XElement ToXElement(XName name)
		{
			var element = LocalConfig.ToXElement(name);
			element.Add(new XAttribute("Version", "1.0"), new XAttribute("Type", GetSerializationTypeName()));
			return element;
		}

		public override void FromXElement(XElement element)
		{
			if (element == null)
				return;
			LocalConfig.FromXElement(element);
		}

		public override XElement ToStateXElement(XName name)
		{
			return null;
		}

		public override void ApplyNetworkConfiguration(XElement element)
		{
		}

		internal void UpdateConfig(LocalConfig config)
		{
			// The new config is applied before it is stored, so the old collector is disposed and
			// the new one built first. BaseConfig is replaced and flagged as updated only when it
			// differs.
			ApplyConfig(config);
			LocalConfig = config;
			if (!BaseConfig.Equals(config.BaseConfig))
			{
				BaseConfig = config.BaseConfig;
				BaseConfig.IsUpdated = true;
			}
			NotifyConfigChanged();
		}

		private ObservationCollectorService observationCollectorService;

		protected void ApplyConfig(LocalConfig config)
		{
			if (config == null)
				return;
			observationCollectorService?.Dispose();

			if (!config.IsEnabled)
				return;

			// Data sources are matched by id, so an id listed twice in the config collapses into
			// one set entry.
			var dataSources = RealTimeObservationService.FindAllDataSources(config.BaseConfig.DataSources.Select(i => i.Id).ToHashSet());

			observationCollectorService = new ObservationCollectorService(dataSources, config.MinSampleInterval);
			observationCollectorService.RegisterObservationCallback(OnObservation);
		}

		private bool OnObservation(Observation observation, Guid dataSourceId)
		{
			PublishingService.QueueItem(observation, dataSourceId);
			// Returns true after queueing; a full channel drops its oldest item rather than this
			// one.
			return true;
		}



		public override ElleVo.NetworkService.DataLinks.Models.IDataLink CreateNetworkServiceClient(ElleVo.NetworkService.Models.IWebServiceController webController)
		{
			return new ElleVo.ConnectionService.ObservationDistributor.NetworkServices.ObservationDistributorNetworkPublisher(this, webController, Logger);
		}

		public override void Load()
		{
			ApplyConfig(LocalConfig);
			base.Load();
		}
	}
}
