/*
 * Shared base for local and remote observation distributors, exposing them as connections whose
 * identity comes from the current BaseConfig. The constructor builds a data source and guidance
 * object from this instance, and subclasses set the view-model factory themselves. Config changes
 * are announced through NotifyConfigChanged raising ConfigChanged. Load and the other lifecycle
 * hooks do nothing here and are overridden where work is needed.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System;
using System.Xml.Linq;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal abstract class ObservationDistributor : ElleVo.ConnectionService.Interfaces.IConnection, IUniqueName, ILoadable, IConfigChanged
	{
		protected readonly ILogger<ObservationDistributor> Logger;

		public abstract XElement ToXElement(XName name);

		public abstract XElement ToNetworkXElement(XName name);

		public abstract void FromXElement(XElement element);

		public abstract XElement ToStateXElement(XName name);

		public abstract void ApplyNetworkConfiguration(XElement element);

		public abstract bool IsUpdated { get; }

		public abstract bool IsLocal { get; }

		public abstract IDataLink CreateNetworkServiceClient(IWebServiceController webController);

		internal abstract string GetSerializationTypeName();


		protected ObservationDistributor(BaseConfig baseConfig, ILogger<ObservationDistributor> logger)
		{
			BaseConfig = baseConfig;
			Logger = logger;

			DataSource = ElleVo.NavViewCore.Observations.DataSourceFactory.Create(this);
			GuidanceObject = new GuidanceObject(this);
			TextItem = null;
		}

		public BaseConfig BaseConfig { get; protected set; }

		/// <summary>
		/// Id, Name and Description read through BaseConfig on each access, so replacing BaseConfig
		/// changes the reported identity.
		/// </summary>
		public Guid Id => BaseConfig.Id;

		public string Name => BaseConfig.Name;

		public string Description => BaseConfig.Description;

		public string RowVersion { get => BaseConfig.RowVersion; set => BaseConfig.RowVersion = value; }

		public DataSource DataSource { get; }

		public GuidanceObject GuidanceObject { get; }

		public TextItem TextItem { get; }

		public Interfaces.IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

		public event EventHandler<EventArgs> ConfigChanged;

		public void NotifyConfigChanged()
		{
			ConfigChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Combines this distributor's id with a data source item id. The remote subclass keys its
		/// active data sources and parent lookups by this combined id.
		/// </summary>
		protected Guid RemoteId(Guid dataSourceItemGuid) => BaseConfig.Id.Combine(dataSourceItemGuid);

		public virtual void Load() { }
		public virtual void OnLoaded() { }
		public virtual void Unload() { }
		public virtual void OnUnloaded() { }
	}
}
