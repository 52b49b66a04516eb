/*
 * Base class for a cable-counting calculation connection that holds a Config, writes it to XML,
 * offers ribbon and layout UI, and publishes calculation results as observations. The constructor
 * creates one data source with five child channels. UpdateState stores the latest
 * CalculationState, pushes its values to those channels and then raises StateChanged. Config
 * changes go through UpdateConfig, which runs the subclass's ApplyConfig hook with the new config
 * before replacing the stored one, then raises ConfigChanged. Subclasses supply locality, the
 * network client, the serialization type name and the mark action.
 */
using System;
using System.Xml.Linq;

using BigText = ElleVo.BigTextView.Models;
using Microsoft.Extensions.Logging;

using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.ConnectionService.DitGo.ViewModels;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Framework;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.Guidance.Models;
using ElleVo.ConnectionService.DitGo.Events;

using ElleVo.Framework.LocalizedResources;

using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps.ViewModels;

namespace ElleVo.ConnectionService.DitGo
{
    internal abstract class DitGo : Interfaces.IConnection, ILayoutItemFactory, Framework.Framework.IHaveUI
    {
        #region Observation Data Providers

        protected readonly ILogger<DitGo> Logger;


        /// <summary>
        /// Child channels of DataSource. They are created once in the constructor and written only
        /// by PublishObservations.
        /// </summary>
        private DataSource<StringObservation> nextBodyDataSource;
        private DataSource<DistanceObservation> nextBodyCableLengthDataSource;

        private DataSource<DistanceObservation> distanceToDataSource;
        private DataSource<TimeSpanObservation> timeToDataSource;
        private DataSource<DateTimeObservation> timeOfDataSource;



        #endregion
        

        protected DitGo(Config config, ILogger<DitGo> logger)
        {
            Config = config;
            Logger = logger;

            // The children can only be added after DataSource exists, since each one is created
            // through DataSource.AddChild with a key and a display label.
            DataSource = DataSourceFactory.Create(this);
            nextBodyDataSource = DataSource.AddChild<StringObservation>("NextBodyName", "Next Body");
            nextBodyCableLengthDataSource = DataSource.AddChild<DistanceObservation>("NextBodyCableLength", "Next Body Cable Distance");

            distanceToDataSource = DataSource.AddChild<DistanceObservation>("DistanceTo", "Distance to");
            timeToDataSource = DataSource.AddChild<TimeSpanObservation>("TimeTo", "Time to");
            timeOfDataSource = DataSource.AddChild<DateTimeObservation>("TimeOf", "Time of");

            GuidanceObject = new GuidanceObject(this);

            // TextItem has no setter outside the constructor, so it is always null.
            TextItem = null;
        }

        #region IConnection

        public abstract bool IsLocal { get; }

        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController webController);

        /// <summary>
        /// Starts from the Config's own element and appends Version and Type attributes. Type holds
        /// the subclass's serialization name, for example "RemoteDitGo" for RemoteDitGo.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement element = Config.ToXElement(name);
            element.Add(
                                    new XAttribute("Version", "1.0"),
                                    new XAttribute("Type", GetSerializationTypeName()));
            return element;
        }

        /// <summary>
        /// No network form is produced; callers always get null.
        /// </summary>
        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current Config unchanged.
            if (element == null) { return; }
            Config.FromXElement(element);
        }

        /// <summary>
        /// No state form is produced; callers always get null.
        /// </summary>
        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// Builds a fresh Config with the id parsed from the element, fills it from the same
        /// element, and swaps it in as a remote update so IsUpdated ends up false. Any exception is
        /// logged with the connection name and not rethrown.
        /// </summary>
        public void ApplyNetworkConfiguration(XElement element)
        {
            try
            {
                Config newConfig = new Config(Config.ParseId(element));
                newConfig.FromXElement(element);
                UpdateConfig(newConfig, true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to apply DitGo calculation {Name} configuration", Name);
            }
        }

        #endregion

        #region Identifiable Implementation

        public Config Config { get; private set; }

        public Guid Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Description;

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
        #endregion

        #region IConnection Implementation

        public DataSource DataSource { get; }

        public GuidanceObject GuidanceObject { get; }

        public BigText.TextItem TextItem { get; }

        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }
        #endregion


        #region IConnection

        /// <summary>
        /// Set only by UpdateState, which stores CalculationState.Invalid in place of null.
        /// </summary>
        public CalculationState State { get; private set; }

        #endregion


        #region IConnection Events
        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;
        public void NotifyStateChanged()
        {
            // State goes through the implicit conversion to CalculationStateEventArgs, whose
            // constructor requires a non-null state. When this is called from UpdateState, State
            // is already non-null.
            StateChanged?.Invoke(this, State);
        }

        #endregion


        #region ILoadable

        /// <summary>
        /// Runs the ApplyConfig hook with the current Config, the same hook that UpdateConfig uses
        /// for later changes.
        /// </summary>
        public virtual void Load()
        {
            ApplyConfig(Config);
        }

        public virtual void OnLoaded()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void OnUnloaded()
        {
        }
        #endregion

        #region ILayoutItemFactory
        /// <summary>
        /// Returns a widget only when the type is WidgetViewModel and contentId matches the id
        /// derived from this connection's Id and the widget tool name. Any other type or id gives
        /// null. A contentId that is not a GUID string makes new Guid throw.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(WidgetViewModel))
            {
                if (new Guid(contentId) != Id.CreateLayoutItemId(WidgetViewModel.ToolName)) { return null; }
                return new WidgetViewModel(this);
            }

            return null;
        }
        #endregion

        #region IHaveUi Implementation

        private GroupData connectionGroup;
        /// <summary>
        /// Adds a Status button to a View-tab group named after this connection. The group is kept
        /// so that UpdateConfig can relabel it and UnloadUI can remove it.
        /// </summary>
        public void LoadUI(IRibbon ribbon)
        {
            if (ribbon == null) { return; }

            connectionGroup = ribbon.FindOrCreateGroup(Strings.View, Name);
            connectionGroup.ControlDataCollection.Add(new ButtonData
            {
                Label = "Status",
                Command = new DelegateResultCommand(ViewStatus)
            });
        }

        /// <summary>
        /// Each press of the button yields one result that shows a new WidgetViewModel tool for
        /// this connection.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Caliburn.Micro.IResult> ViewStatus()
        {
            yield return Framework.Results.Show.Tool(new WidgetViewModel(this));
        }
        public void UnloadUI(IRibbon ribbon)
        {
            // Nothing was added if LoadUI never ran or was given a null ribbon.
            if (connectionGroup == null) { return; }
            ribbon.FindTab(Strings.View)?.Remove(connectionGroup);
        }

        #endregion

        #region Applying Changes

        /// <summary>
        /// ApplyConfig sees the new config while Config still holds the old one. If ApplyConfig
        /// throws, Config is not replaced and no event is raised. A local edit sets IsUpdated to
        /// true; a remote update sets it to false.
        /// </summary>
        internal void UpdateConfig(Config config, bool isRemoteUpdate = false)
        {
            ApplyConfig(config);
            Config = config;
            Config.IsUpdated = !isRemoteUpdate;

     
            // Keeps the ribbon group label in step with a renamed connection.
            if (connectionGroup != null)
            {
                connectionGroup.Label = Name;
            }
            NotifyConfigChanged();
        }

        protected virtual void ApplyConfig(Config newConfig)
        {
        }
        #endregion

        #region Mark Trigger
        /// <summary>
        /// State is null until the first UpdateState; until then no cable body can be marked.
        /// </summary>
        public virtual  bool CanMarkCableBody => Config.IsEnabled && State?.IsMarkTriggerEnabled == true;
        internal abstract string GetSerializationTypeName();
        public abstract void MarkCableBody();

        #endregion

        #region Calculation

        /// <summary>
        /// The stored State maps null to Invalid, but the raw argument is what gets published.
        /// </summary>
        public void UpdateState(TimeSpan systemTime, CalculationState state)
        {
            // make sure not null
            State = state ?? CalculationState.Invalid;
            PublishObservations(systemTime, state);
            NotifyStateChanged();
        }

        private void PublishObservations(TimeSpan systemTime, CalculationState state)
        {
            // A null or Invalid state publishes nothing on any of the five channels for this call.
            if (state == null || state == CalculationState.Invalid) { return; }

            // The next cable body is looked up by index. If none is found, the name falls back to
            // "--" and the distance to Length.Empty.
            CableBodyItem cableBodyItem = Config.GetCableBody(state.NextCableBodyIndex);


            nextBodyDataSource.Publish(new StringObservation(systemTime, cableBodyItem?.NextBodyName ?? "--"));
            nextBodyCableLengthDataSource.Publish(new DistanceObservation(systemTime, cableBodyItem?.CableDistance ?? Length.Empty));
            // Each of the remaining three channels publishes only a valid value. For example, a
            // valid DistanceTo with an invalid TimeTo publishes the distance but not the time-to
            // value.
            if (state.DistanceTo.IsValid)
            {
                distanceToDataSource.Publish(new DistanceObservation(systemTime, state.DistanceTo));
            }
            if (CalculationState.IsValid(state.TimeTo))
            {
                timeToDataSource.Publish(new TimeSpanObservation(systemTime, state.TimeTo));
            }
            if (CalculationState.IsValid(state.TimeOf))
            {
                timeOfDataSource.Publish(new DateTimeObservation(systemTime, state.TimeOf));
            }
        }
        #endregion
    }
}
