/*
 * Keeps a line drawn between two guidance points up to date and hands it to the map and 3D views.
 * The base class reads the two endpoint GUIDs from its config and looks up the points through the
 * guidance object service. A one-second timer then copies their positions and elevations into a
 * two-node 3D line and raises StateChanged only when the line moves by more than half a metre.
 * Service add and remove events only set a flag, so the next tick looks the endpoints up again.
 * The local and remote subclasses differ only in IsLocal and the type name written to XML. Unload
 * stops the timer and detaches the service handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.StraightLineConnection.ViewModels;
using ElleVo.Maps3DX.Data;
using ElleVo.ConnectionService.StraightLineConnection.ViewModels;
using ElleVo.Maps3DX.MapLayers;

namespace ElleVo.StraightLineConnection
{
    /// <summary>
    /// Builds the view models for one straight line; every method wraps the StraightLine given to
    /// the constructor, so all views share its config and live state.
    /// </summary>
    internal class StraightLineViewModelFactory : IConnectionViewModelFactory
	{
		private readonly StraightLine straightLine;

		public StraightLineViewModelFactory(StraightLine straightLine)
		{
			if (straightLine == null)
			{
				throw new ArgumentNullException();
			}

			this.straightLine = straightLine;
		}

		public Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
		{
			return new ConfigureStraightLineViewModel(this.straightLine, dialogButtons);
		}

		public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.NetworkManager);

		public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
		{
			// Create a new MapEntityLayerEx and add it to the parent MapLayerViewModel.
			var layer = parentMapLayerViewModel.CreateEntityLayer(this.straightLine);
			// The entity layer created from the line is wrapped in its view model before being
			// registered with the parent layer.
			var staticEntityLayer = new StraightLineMapEntityLayerViewModel(this.straightLine, layer, null);
			parentMapLayerViewModel.AddMapEntityLayerViewModel(staticEntityLayer);
		}

		public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
		{
			// Removal finds the layer by the line's Id, not by a stored reference.
			parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(this.straightLine.Id);
		}

		/// <summary>
		/// Each call returns a new 3D view model that the caller must dispose.
		/// </summary>
		public IDisposable CreateMap3DLayer(LayerControl layerControl)
		{
			var map3dViewModel = new StraightLineMap3DViewModel(layerControl, this.straightLine);
			return map3dViewModel;
		}

		public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
		{
            var map3DXViewModel = new StraightLine3DxMap3DxItem(layer, this.straightLine);
            return map3DXViewModel;
        }

	}

    /// <summary>
    /// Holds the config and the live endpoint state shared by the local and remote kinds;
    /// subclasses supply only IsLocal and the serialization type name.
    /// </summary>
    internal abstract class StraightLine : IConnection, IUniqueName, ILoadable, IConfigChanged
	{
		private readonly IGuidanceObjectService guidanceObjectService;

		public abstract bool IsLocal { get; }
		internal abstract string GetSerializationTypeName();

		/// <summary>
		/// Positions start invalid and elevations Empty; they are first filled in by the first
		/// timer tick, one second after construction.
		/// </summary>
		protected StraightLine(Guid id, IGuidanceObjectService guidanceObjectService)
		{
			this.Config = new StraightLineConfig(id);

			this.guidanceObjectService = guidanceObjectService;
			// These handlers are removed again in Unload; without that the service would keep the
			// line reachable.
			this.guidanceObjectService.ItemsAdded += this.OnItemsAdded;
			this.guidanceObjectService.ItemsRemoved += this.OnItemsRemoved;

			this.StartPosition = (LazyGeographic2D)Geographic2D.Invalid;
            this.EndPosition = (LazyGeographic2D)Geographic2D.Invalid;
            this.EndElevation = Length.Empty;
            this.StartElevation = Length.Empty;
			this.DataSource = DataSourceFactory.Create(this);
			this.TextItem = new TextItem(this);
			this.GuidanceObject = new GuidanceObject(this);
			this.Guidance3DLine = new Guidance3DLine(UniqueName.CreateForNamespace(id, "Line3D"));
			this.GuidanceObject.AddChild(this.Guidance3DLine);
			this.ConnectionViewModelFactory = new StraightLineViewModelFactory(this);

			// The callback runs on a thread-pool thread every second until Unload disposes the
			// timer.
			this.updateTimer = new Timer(this.UpdateState, null, StraightLine.UpdateTickInterval, StraightLine.UpdateTickInterval);
		}

		/// <summary>
		/// Any added object sets the flag, not only the endpoints, so the next tick looks both
		/// endpoints up again.
		/// </summary>
		private void OnItemsAdded(object sender, EventArgs<IGuidanceObject> e)
		{
			this.checkEndPoints = true;
		}

		private void OnItemsRemoved(object sender, ItemsRemovedEvent e)
		{
			this.checkEndPoints = true;
		}

		/// <summary>
		/// ApplyConfig runs on the new config before it is stored. A local edit sets IsUpdated
		/// true, which clears RowVersion. A remote update passes false, which the setter ignores,
		/// so the received RowVersion is kept.
		/// </summary>
		public void UpdateConfig(StraightLineConfig config, bool isRemoteUpdate)
		{
			this.ApplyConfig(config);

			this.Config = config;
			this.Config.IsUpdated = isRemoteUpdate == false;
			this.NotifyConfigChanged();
		}

		private IGuidancePoint fromGuidancePoint;
		private IGuidancePoint FromGuidancePoint
		{
			get => this.fromGuidancePoint;
			set
			{
				this.fromGuidancePoint = value;
			}
		}

		private IGuidancePoint toGuidancePoint;
		private IGuidancePoint ToGuidancePoint
		{
			get => this.toGuidancePoint;
			set
			{
				this.toGuidancePoint = value;
			}
		}

		/// <summary>
		/// The lookup result, including null when nothing matches, is stored as is; UpdateState
		/// treats a null end as invalid.
		/// </summary>
		private void ApplyConfig(StraightLineConfig config)
		{
			this.FromGuidancePoint = this.guidanceObjectService.FindGuidanceObject<IGuidancePoint>(config.FromGuid);
			this.ToGuidancePoint = this.guidanceObjectService.FindGuidanceObject<IGuidancePoint>(config.ToGuid);
		}

		#region XML Serialization

		/// <summary>
		/// The Type attribute records which subclass wrote the element, using the name from
		/// GetSerializationTypeName.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			var element = this.Config.ToXElement(name);
			element.Add(new XAttribute("Version", "1.0"),
				new XAttribute("Type", this.GetSerializationTypeName()));
			return element;
		}

		public XElement ToNetworkXElement(XName name)
		{
            // Null means that we should not be sending our configuration over the network
			return null;
		}

		/// <summary>
		/// Only the config is read here; the endpoints are looked up later in OnLoaded or on a
		/// flagged tick.
		/// </summary>
		public void FromXElement(XElement element)
		{
			if (element != null)
			{
				this.Config.FromXElement(element);
			}
		}

		public XElement ToStateXElement(XName name)
		{
            // This connection does not have any state that needs to be saved/loaded
			return null;
		}

		#endregion

		/// <summary>
		/// A fresh config is built with the current Id because StraightLineConfig.FromXElement does
		/// not read Id. It is then applied as a remote update.
		/// </summary>
		public void ApplyNetworkConfiguration(XElement element)
		{
			var config = new StraightLineConfig(this.Id);
			config.FromXElement(element);
			this.UpdateConfig(config, true);
		}

		public StraightLineConfig Config { get; set; }

		#region IConnection

		public Guid Id => this.Config.Id;
		public string Name => this.Config.Name;
		public string Description => this.Config.Description;

		public string RowVersion
		{
			get => this.Config.RowVersion;
			set => this.Config.RowVersion = value;
		}

		public bool IsUpdated
		{
			get => this.Config.IsUpdated;
			set => this.Config.IsUpdated = value;
		}


        public LazyGeographic2D StartPosition { get; internal set; }
        public Length StartElevation { get; internal set; }

        public LazyGeographic2D EndPosition { get; internal set; }
        public Length EndElevation { get; internal set; }

        public DataSource DataSource { get; private set; }

		public GuidanceObject GuidanceObject { get; private set; }
		public Guidance3DLine Guidance3DLine { get; private set; }
		public TextItem TextItem { get; private set; }
		public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

		/// <summary>
		/// Called by the timer. It refreshes the endpoint state from the guidance points and pushes
		/// the result into Guidance3DLine.
		/// </summary>
		public void UpdateState(object data)
        {
            try
            {
                // The flag is cleared only after the lookup succeeds; if ApplyConfig throws, the
                // next tick tries again.
                if (this.checkEndPoints)
                {
                    this.ApplyConfig(this.Config);
                    this.checkEndPoints = false;
                }

                if (this.fromGuidancePoint != null)
                {
                    this.StartPosition = LazyGeographic2D.Create((Geographic2D)this.fromGuidancePoint.Geographic2D);
                    // A present point without a valid elevation gives Empty, while a missing point
                    // gives Invalid, so the two cases stay distinct.
                    this.StartElevation = this.fromGuidancePoint.Elevation.IsValid ? this.fromGuidancePoint.Elevation : Length.Empty;
                }
                else
                {
                    this.StartPosition = LazyGeographic2D.CreateInvalid();
                    this.StartElevation = Length.Invalid;
                }
                if(this.toGuidancePoint != null)
                {
                    this.EndPosition = LazyGeographic2D.Create((Geographic2D)this.toGuidancePoint.Geographic2D);
                    this.EndElevation = this.toGuidancePoint.Elevation.IsValid ? this.toGuidancePoint.Elevation : Length.Empty;
                }
                else
                {
                    this.EndPosition = LazyGeographic2D.CreateInvalid();
                    this.EndElevation = Length.Invalid;
                }

				// The node list is always two points, start then end (see Get3DLineNodes).
				var lineNodes = this.Get3DLineNodes().ToList();

                var threshold = Length.FromMetres(0.5);
                // Both nodes and both times change only when the line differs from the current
                // nodes by more than the half-metre threshold. This keeps StateChanged from firing
                // every second for a line that does not move.
                if (this.Guidance3DLine.Line.ReplaceNodesIfDifferent(lineNodes, threshold))
                {
                    this.LastStartTime = TimeController.UtcNow;
                    this.LastEndTime = TimeController.UtcNow;
                    this.NotifyStateChanged();
                }

            }
            catch (Exception ex)
            {
                // Errors are only traced, and the timer keeps firing, so a failing tick is retried
                // a second later.
                Trace.WriteLine("Error updating straight line connection: " + ex.Message);
            }
        }


        public IDataLink CreateNetworkServiceClient(IWebServiceController networkService)
        {
            return null;
        }

        public DateTime? LastStartTime { get; private set; }
        public DateTime? LastEndTime { get; private set; }

        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// Handlers run on the UI dispatcher without the caller waiting, and any exception they
        /// throw is swallowed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                EventHandler<EventArgs> tempEvent = this.ConfigChanged;
                try
                {
                    tempEvent?.Invoke(this, EventArgs.Empty);
                }
                catch { }             // Ignore errors
            });
        }

        public event EventHandler<EventArgs> StateChanged;
        /// <summary>
        /// Unlike NotifyConfigChanged, this raises the event on the caller's thread; from
        /// UpdateState that is the timer thread.
        /// </summary>
        public void NotifyStateChanged()
        {
            EventHandler<EventArgs> tempEvent = this.StateChanged;
            try
            {
                tempEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception) {}             // Ignore errors
        }

        #endregion IConnection

        #region ILoadable

        public void Load()
        {
        }

        /// <summary>
        /// Looks up the endpoints once after loading; later changes arrive through the
        /// checkEndPoints flag.
        /// </summary>
        public void OnLoaded()
        {
			this.ApplyConfig(this.Config);
		}

		/// <summary>
		/// Undoes the constructor: it stops the timer, drops the endpoint references and detaches
		/// the service handlers.
		/// </summary>
		public void Unload()
        {
            this.updateTimer.Dispose();
            this.updateTimer = null;

            this.FromGuidancePoint = null;
            this.ToGuidancePoint = null;

			this.guidanceObjectService.ItemsAdded -= this.OnItemsAdded;
			this.guidanceObjectService.ItemsRemoved -= this.OnItemsRemoved;
        }

        public void OnUnloaded()
        {
		}
		#endregion ILoadable

		#region Implementation


		private Timer updateTimer;

		/// <summary>
		/// Set by the service event handlers and consumed by UpdateState on the timer thread.
		/// </summary>
		private bool checkEndPoints;
        private static readonly TimeSpan UpdateTickInterval = TimeSpan.FromSeconds(1);



        /// <summary>
        /// Each position is projected to 2D and lifted to its elevation. An invalid endpoint still
        /// yields a node.
        /// </summary>
        IEnumerable<Point3D> Get3DLineNodes()
        {
            yield return this.StartPosition.Projected2D.ToPoint3D(this.StartElevation);
            yield return this.EndPosition.Projected2D.ToPoint3D(this.EndElevation);
        }

        #endregion Implementation
    }

	internal class LocalStraightLine : StraightLine
    {
		/// <summary>
		/// Must match the Type attribute that ToXElement writes for local lines.
		/// </summary>
		internal const string SerializationTypeName = "LocalStraightLine";
		public LocalStraightLine(Guid id, IGuidanceObjectService guidanceObjectService)
			: base(id, guidanceObjectService)
		{
		}

		public override bool IsLocal => true;

		internal override string GetSerializationTypeName()
		{
			return LocalStraightLine.SerializationTypeName;
		}
	}

	internal class RemoteStraightLine : StraightLine
	{
		/// <summary>
		/// Must match the Type attribute that ToXElement writes for remote lines.
		/// </summary>
		internal const string SerializationTypeName = "RemoteStraightLine";
		public RemoteStraightLine(Guid id, IGuidanceObjectService guidanceObjectService)
			: base(id, guidanceObjectService)
		{
		}

		public override bool IsLocal => false;

		internal override string GetSerializationTypeName()
		{
			return RemoteStraightLine.SerializationTypeName;
		}

	}

}
