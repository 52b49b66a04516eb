/*
 * Mirrors data sources published by a remote distributor as local data sources under its own
 * DataSource. Its config arrives through ApplyNetworkConfiguration, UpdateConfig or Load.
 * ApplyConfig reconciles that config against the sources already active: new items get data
 * sources typed by name lookup in the NavViewCore assembly, and missing ones are detached.
 * Publish, called with remote ids, routes incoming observations to the matching active source.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.Fonts;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class RemoteObservationDistributor : 
		ObservationDistributor
	{
		internal const string SerializationTypeName = "RemoteObservationDistributor";

		static RemoteObservationDistributor()
		{
			NavViewCoreAssembly = typeof(DataSource).Assembly;
		}

		public RemoteObservationDistributor(RemoteConfig config, ILogger<Models.ObservationDistributor> logger)
			: base(config.BaseConfig, logger)
		{
			RemoteConfig = config;
			ConnectionViewModelFactory = new RemoteViewModelFactory(this);
		}

		public override bool IsLocal => false;

		public override bool IsUpdated => false;

		public RemoteConfig RemoteConfig { get; private set; }

		internal override string GetSerializationTypeName() => SerializationTypeName;

		/// <summary>
		/// Returns null so that ConnectionAsset falls back to the full XML form.
		/// </summary>
		public override XElement ToNetworkXElement(XName name)
		{
			return null;
		}

		public override XElement ToXElement(XName name)
		{
			var element = RemoteConfig.ToXElement(name);
			element.Add(new XAttribute("Version", "1.0"), new XAttribute("Type", GetSerializationTypeName()));
			return element;
		}

		public override void FromXElement(XElement element)
		{
			if (element == null)
				return;
			RemoteConfig.FromXElement(element);
		}

		public override XElement ToStateXElement(XName name)
		{
			return null;
		}

		public override void ApplyNetworkConfiguration(XElement element)
		{
			// The received element replaces only the base config; the rest of RemoteConfig stays,
			// and the data-source set is reconciled at once.
			var baseConfig = BaseConfig.Create(element);
			RemoteConfig.BaseConfig = baseConfig;
			ApplyConfig(RemoteConfig);
		}

		public override ElleVo.NetworkService.DataLinks.Models.IDataLink CreateNetworkServiceClient(ElleVo.NetworkService.Models.IWebServiceController webController)
		{
			return new ElleVo.ConnectionService.ObservationDistributor.NetworkServices.ObservationDistributorNetworkSubscriber(this, webController, Logger);
		}

		readonly Dictionary<Guid, DataSource> activeDataSources = new Dictionary<Guid, DataSource>();

		public void UpdateConfig(RemoteConfig remoteConfig)
		{
			ApplyConfig(remoteConfig);
			RemoteConfig = remoteConfig;
			NotifyConfigChanged();
		}

		protected void ApplyConfig(RemoteConfig newConfig)
		{
			if (newConfig == null)
				return;
			if (newConfig.BaseConfig.DataSources == null)
				return;
			// Pairs active sources with config items by combined id. A pair with no source is new,
			// a pair with no item is stale, and matched pairs are left untouched. For example,
			// active {A,B} and config {B,C} creates C, removes A and keeps B.
			var dataSources = activeDataSources.Values.FullOuterJoin(newConfig.BaseConfig.DataSources, (existingDataSource, newConfigDataSourceItem) => existingDataSource.Id == RemoteId(newConfigDataSourceItem.Id)).ToList();
			foreach (var (dataSource, item) in dataSources)
			{
				if (dataSource == null && item != null)
				{
					var ds = GetOrCreateDataSource(RemoteId(item.Id), item.Name, CreateObservationType(item.DataType));
					var parent = DataSource;
					// A parent is used only if it is already active; a child listed before its
					// parent, or with an unknown parent, hangs directly off this distributor's
					// DataSource.
					if (item.ParentId.HasValue && activeDataSources.TryGetValue(RemoteId(item.ParentId.Value), out var parentDataSource))
					{
						parent = parentDataSource;
					}
					parent.AddChild(ds);
					activeDataSources.Add(ds.Id, ds);
				}
				else if (item == null && dataSource != null)
				{
					dataSource.Parent?.RemoveChild(dataSource);
					activeDataSources.Remove(dataSource.Id);
				}
			}
		}

		static readonly Assembly NavViewCoreAssembly;

		private static Type CreateObservationType(string observationDataType)
		{
			// An empty type name gives an untyped source; a name with no matching type in that
			// assembly also yields null from GetType.
			return string.IsNullOrEmpty(observationDataType) ? null : NavViewCoreAssembly.GetType("ElleVo.NavViewCore.Observations." + observationDataType);
		}

		private DataSource GetOrCreateDataSource(Guid id, string name, Type observationType)
		{
			if (activeDataSources.TryGetValue(id, out var existingValue) && existingValue.ObservationType == observationType)
				return existingValue;

			if (observationType == null)
				return new DataSource(new UniqueName(name, id), null, null);

			return (DataSource)Activator.CreateInstance(typeof(DataSource<>).MakeGenericType(observationType), new UniqueName(name, id), null);
		}


		internal void Publish<T>(Guid dataSourceId, T observation) where T : Observation
		{
			// Unknown ids are ignored, and a source whose observation type is not T fails the
			// cast, so the observation is dropped.
			if (activeDataSources.TryGetValue(RemoteId(dataSourceId), out var dataSource))
			{
				(dataSource as DataSource<T>)?.Publish(observation);
			}
		}

		public override void Load()
		{
			ApplyConfig(RemoteConfig);
			base.Load();
		}
	}
}
