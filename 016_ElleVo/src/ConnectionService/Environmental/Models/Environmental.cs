/*
 * Abstract base for a true-wind connection: it keeps its settings in a Config object, serializes
 * that to and from XML, and publishes wind observations. UpdateState stores the latest
 * CalculationState, publishes it through three child data sources created in the constructor, then
 * raises StateChanged. Settings changes go through UpdateConfig, which runs the overridable
 * ApplyConfig hook before swapping in the new Config, marks it for broadcast unless it came from
 * the network, and raises ConfigChanged. Subclasses supply locality, the network client and the
 * serialization type name. The class also adds a Status button to the ribbon and can rebuild the
 * status chart tool from a saved layout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.ConnectionService.Environmental.Events;
using ElleVo.ConnectionService.Environmental.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Maps.ViewModels;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.Environmental.Models
{
    internal abstract class Environmental : IConnection, IUniqueName, ILoadable, IConfigChanged, ILayoutItemFactory, IHaveUI
    {
        #region Private Fields

        /// <summary>
        /// Receives true wind velocity only when both wind speed components of the state are valid.
        /// </summary>
        private readonly DataSource<LinearVelocityObservation> environmentalLinearVelocityDataSource;
        private readonly DataSource<AngleObservation> environmentalDirectionFromDataSource;
        private readonly DataSource<AngleObservation> environmentalDirectionToDataSource;


        private GroupData connectionGroup;

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Config starts with only the id; the rest arrives later through FromXElement or
        /// UpdateConfig. The child source keys are built from nameof(Environmental), so they are
        /// "Environmental", "EnvironmentalFrom" and "EnvironmentalTo" whichever subclass is built.
        /// </summary>
        protected Environmental(Guid id, ILogger logger)
        {
            Config = new Config() { Id = id };
            Logger = logger;

            // Create the data sources
            DataSource = DataSourceFactory.Create(this);
            environmentalLinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>(nameof(Environmental), "True wind", null);
            environmentalDirectionFromDataSource = DataSource.AddChild<AngleObservation>(nameof(Environmental) + "From", "Direction from", null);
            environmentalDirectionToDataSource = DataSource.AddChild<AngleObservation>(nameof(Environmental) + "To", "Direction to", null);

            // Initialize data providers            
            GuidanceObject = null;
            TextItem = null;
        }


        #endregion

        #region Public Methods

        public abstract bool IsLocal { get; }

        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController webController);

        /// <summary>
        /// Writes the Config attributes and then adds a fixed Version of "1.0" and a Type from
        /// GetSerializationTypeName, for example "RemoteEnvironmental" for the remote subclass.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);

            element.Add(new XAttribute("Version", "1.0"));
            element.Add(new XAttribute("Type", GetSerializationTypeName()));
            return element;
        }

        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// A null element leaves the current Config untouched. Otherwise values are read into the
        /// existing Config in place, without calling ApplyConfig or raising ConfigChanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            Config.FromXElement(element);
        }

        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        public void ApplyNetworkConfiguration(XElement element)
        {
            // A fresh Config is built from the element rather than editing the current one, so
            // UpdateConfig can replace it as a whole.
            var newConfig = new Config();
            newConfig.FromXElement(element);
            // Apply New Configs, and set this.Config.IsUpdated = false (this is a remote update so don't store it) 
            UpdateConfig(newConfig, true);
        }

        #endregion

        #region Protected Properties

        protected ILogger Logger { get; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Replaced as a whole object by UpdateConfig, so code holding an earlier reference keeps
        /// the old settings.
        /// </summary>
        public Config Config { get; private set; }

        public Guid Id => Config.Id;

        /// <summary>
        /// A user-friendly name for the connection.
        /// </summary>
        public string Name => Config.Name;

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description => Config.Description;

        /// <summary>
        /// RowVersion and IsUpdated pass through to Config, so they always follow whichever Config
        /// is current.
        /// </summary>
        public string RowVersion
        {
            get => Config.RowVersion;
            set => Config.RowVersion = value;
        }

        public bool IsUpdated
        {
            get => Config.IsUpdated;
            set => Config.IsUpdated = value;
        }

        public DataSource DataSource { get; }

        public GuidanceObject GuidanceObject { get; }

        public TextItem TextItem { get; }

        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

        /// <summary>
        /// The most recent calculation state.
        /// </summary>
        public CalculationState State { get; private set; }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An event handler for CalculationState.
        /// </summary>
        public event EventHandler<CalculationStateEventArgs> StateChanged;

        /// <summary>
        /// Call this method to fire an event to notify observers that a current calculation state is available.
        /// </summary>
        /// <param name="state">The current calculation state.</param>
        public void NotifyStateChanged(CalculationState state)
        {
            // The state converts implicitly to CalculationStateEventArgs here, so a null state
            // would throw ArgumentNullException; UpdateState substitutes CalculationState.Invalid
            // first to avoid that.
            StateChanged?.Invoke(this, state);
        }

        #endregion

        #region Public Methods

        // Called by the ConnectionService right after it is constructed
        public virtual void Load()
        {
            // Runs the subclass hook against the config already read by FromXElement, without
            // raising ConfigChanged or touching IsUpdated.
            ApplyConfig(Config);
        }

        // Called by the ConnectionService right after all connections have been loaded
        public virtual void OnLoaded()
        {
        }

        // Called by the ConnectionService during shutdown
        public virtual void Unload()
        {
        }

        // Called by the ConnectionService after all connections have been "unloaded"
        public virtual void OnUnloaded()
        {
        }

        internal abstract string GetSerializationTypeName();

        /// <summary>
        /// ApplyConfig runs before Config is replaced, so an override still sees the old settings
        /// in the Config property while receiving the new ones as its argument.
        /// </summary>
        internal void UpdateConfig(Config config, bool isRemoteUpdate = false)
        {
            // Apply the config locally first
            ApplyConfig(config);

            // Set the new configs
            Config = config;

            // Set IsUpdated to true if the config needs to be broadcast
            Config.IsUpdated = !isRemoteUpdate;

            // Raised last, so handlers see the new Config and its final IsUpdated flag.
            NotifyConfigChanged();
        }


        protected virtual void ApplyConfig(Config newConfig)
        {
        }

        #endregion

        #region Calculations

        /// <summary>
        /// A null state is stored and announced as CalculationState.Invalid, and
        /// PublishObservations then publishes nothing for it.
        /// </summary>
        public void UpdateState(TimeSpan systemTime, CalculationState state)
        {
            State = state ?? CalculationState.Invalid;
            PublishObservations(systemTime, State);
            NotifyStateChanged(State);
        }

        private void PublishObservations(TimeSpan systemTime, CalculationState state)
        {
            // If the state is invalid or either true wind speed component is invalid, nothing is
            // published, including the two direction observations, which only read
            // TrueWindDirectionTo.
            if (state == null || state == CalculationState.Invalid) return;
            if (!state.TrueWindSpeedEast.IsValid) return;
            if (!state.TrueWindSpeedNorth.IsValid) return;

            // The frame is NWU2D (north, west, up), so the north component becomes X and the east
            // component is negated to give the west Y. For 3 east and 4 north, the observation is
            // X=4, Y=-3, with zero vertical.
            environmentalLinearVelocityDataSource.Publish(new LinearVelocityObservation(
                systemTime, ReferenceFrame.NWU2D,
                state.TrueWindSpeedNorth,
                -state.TrueWindSpeedEast,
                Speed.Zero));

            // The from-direction is computed from the to-direction via Reverse, so both
            // observations derive from one stored value.
            environmentalDirectionFromDataSource.Publish(new AngleObservation(
                systemTime,
                state.TrueWindDirectionTo.Reverse()));

            environmentalDirectionToDataSource.Publish(new AngleObservation(
                systemTime,
                state.TrueWindDirectionTo));
        }

        #endregion

        #region ILayoutItemFactory implementation

        /// <summary>
        /// Returns a status chart only when contentId parses to the id derived from this
        /// connection's Id and the tool name; any other type or id gives null. A contentId that is
        /// not a GUID makes new Guid throw.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(StatusChartViewModel))
            {
                var id = new Guid(contentId);
                if (id != this.Id.CreateLayoutItemId(StatusChartViewModel.ToolName)) return null;
                return new StatusChartViewModel(this);
            }

            return null;
        }

        #endregion

        #region Implementation of IHaveUI

        /// <summary>
        /// A null ribbon adds nothing. Otherwise a View group titled with the current Name is found
        /// or created and gets a Status button; the group is kept so UnloadUI can remove it.
        /// </summary>
        public void LoadUI(IRibbon ribbon)
        {
            if (ribbon == null) return;
            this.connectionGroup = ribbon.FindOrCreateGroup(Strings.View, this.Name, 0);
            connectionGroup.ControlDataCollection.Add(new ButtonData
            {
                Label = "Status",
                Command = new DelegateResultCommand(ViewStatus)
            });
        }

        /// <summary>
        /// Each click builds a new StatusChartViewModel and yields it as a Show.Tool result for the
        /// command to run.
        /// </summary>
        private IEnumerable<IResult> ViewStatus()
        {
            yield return Show.Tool<StatusChartViewModel>(new StatusChartViewModel(this));
        }

        public void UnloadUI(IRibbon ribbon)
        {
            // Does nothing if LoadUI never stored a group; otherwise it removes that group from
            // the View tab when the tab is found.
            if (this.connectionGroup == null) return;
            ribbon.FindTab(Strings.View)?.Remove(this.connectionGroup);
        }

        #endregion
    }
}
