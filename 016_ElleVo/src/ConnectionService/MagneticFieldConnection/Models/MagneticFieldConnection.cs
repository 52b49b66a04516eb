using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    /// <summary>
    /// Base for the local and remote magnetic field connections: holds the config, serializes it,
    /// adds a ribbon status button, and leaves all capture and compensation control to subclasses.
    /// </summary>
    internal abstract class MagneticFieldConnection : IConnection, IUniqueName, ILoadable, IConfigChanged, ILayoutItemFactory, IHaveUI, ITelvalorCaptureControl
    {
        #region Fields

        private GroupData _connectionGroup;

        protected ILogger Logger;
        #endregion
        #region Constructor

        protected MagneticFieldConnection(MagneticFieldCalculationConfig config, ILogger logger)
        {
            Config = config;
            Logger = logger;

            // The data source and guidance object are built from this instance, so they see the
            // connection's Id and Name as they are when construction runs.
            DataSource = DataSourceFactory.Create(this);
            GuidanceObject = new GuidanceObject(this);
            TextItem = null;
        }

        /// <summary>
        /// Written as the "Type" attribute on save; the factory switches on exactly these values
        /// when loading.
        /// </summary>
        internal abstract String GetSerializationTypeName();

        #endregion

        #region Methods

        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            // Version and Type are added after the config's own content, so the config must not
            // already write attributes with these names or XAttribute will throw on the duplicate.
            element.Add(new XAttribute("Version", "1.0"),
                new XAttribute("Type", GetSerializationTypeName()));
            return element;
        }

        public XElement ToNetworkXElement(XName name)
        {
            // Returns null, so this connection sends no network form of itself through this
            // method.
            return null;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current config unchanged.
            if (element is null)
            {
                return;
            }

            Config.FromXElement(element);
        }

        public XElement ToStateXElement(XName name)
        {
            // Returns null, so no runtime state is serialized through this method.
            return null;
        }

        public void ApplyNetworkConfiguration(XElement element)
        {
            try
            {
                // Builds a fresh config and swaps it in whole; a parse failure is logged and the
                // current config stays in effect.
                var config = MagneticFieldCalculationConfig.Create(element);
                // Passing true marks the change as coming from the network, so IsUpdated ends up
                // false.
                UpdateConfig(config, true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to apply magnetic field calculation {Name} configuration", Name);
            }
        }

        #endregion

        #region Properties

        public MagneticFieldCalculationConfig Config { get; private set; }

        /// <summary>
        /// Gets the magnetic field calculation id
        /// </summary>
        public Guid Id => Config.Id;

        /// <summary>
        /// Gets the magnetic field calculation name
        /// </summary>
        public string Name => Config.Name;

        /// <summary>
        /// Gets the magnetic field calculation description
        /// </summary>
        public string Description => Config.Description;

        /// <summary>
        /// Gets the magnetic field calculation data source.
        /// </summary>
        public DataSource DataSource { get; }

        /// <summary>
        /// Gets the magnetic field calculation guidance object.
        /// </summary>
        public GuidanceObject GuidanceObject { get; }

        /// <summary>
        /// Gets the text item
        /// </summary>
        public TextItem TextItem { get; }

        /// <summary>
        /// Gets the connection factory instance for this connection.
        /// </summary>
        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

        /// <summary>
        /// Optimistic Concurrency Row Version
        /// </summary>
        public string RowVersion
        {
            get => Config.RowVersion;
            set => Config.RowVersion = value;
        }

        /// <summary>
        /// Indicates if the information hase been treated as an update
        /// </summary>
        public bool IsUpdated
        {
            get => Config.IsUpdated;
            set => Config.IsUpdated = value;
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void UpdateConfig(MagneticFieldCalculationConfig config, bool isRemoteUpdate = false)
        {
            // ApplyConfig runs before Config is replaced so overrides can compare the incoming
            // config with the current one.
            ApplyConfig(config);
            Config = config;
            // IsUpdated is true only for local edits; remote updates clear it.
            Config.IsUpdated = !isRemoteUpdate;

            // The ribbon group exists only after LoadUI, so before that the rename is skipped and
            // the label is set from Name when the group is created.
            if (_connectionGroup is not null)
            {
                _connectionGroup.Label = Name;
            }
            NotifyConfigChanged();
        }

        protected virtual void ApplyConfig(MagneticFieldCalculationConfig config)
        {
        }
        #endregion

        #region Methods

        public virtual void Load()
        {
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

        #region ILayoutItemFactory Members

        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            // Is requesting the widget view model
            if (type == typeof(ViewModels.WidgetViewModel))
            {
                // Restores only the widget whose content id matches the id derived from this
                // connection's Id and the tool name; a contentId that is not a Guid makes the Guid
                // constructor throw.
                if (new Guid(contentId) != ViewModels.ToolExtensions.CreateLayoutItemId(Id, ViewModels.WidgetViewModel.ToolName))
                {
                    return null;
                }

                return new ViewModels.WidgetViewModel(this);
            }

            return null;
        }
        #endregion

        #region IHaveUI Members

        public void LoadUI(IRibbon ribbon)
        {
            if (ribbon is null)
            {
                return;
            }

            // The group is found or created under the View tab by the current Name; UpdateConfig
            // later keeps its label in step with renames.
            _connectionGroup = ribbon.FindOrCreateGroup(LocalizedResources.Strings.View, Name, 0);

            // View status
            var controlDatas = _connectionGroup.ControlDataCollection;
            controlDatas.Add(new ButtonData
            {
                Label = "Status",
                Command = new DelegateResultCommand(ViewStatus)
            });
        }

        private IEnumerable<IResult> ViewStatus()
        {
            // Each click opens a new widget view model for this connection.
            yield return Framework.Results.Show.Tool(new ViewModels.WidgetViewModel(this));
        }

        public void UnloadUI(IRibbon ribbon)
        {
            // If LoadUI never created the group there is nothing to remove.
            if ( _connectionGroup is null)
            {
                return;
            }
            // The reference is kept after removal, so a later rename still sets the label on the
            // detached group.
            ribbon.FindTab(LocalizedResources.Strings.View)?.Remove(_connectionGroup);
        }
        #endregion

        #region ITelvalorControl Members

        /// <summary>
        /// Perform online gyro compensation.
        /// </summary>
        /// <param name="suffix">New log file suffix.</param>
        /// <returns></returns>
        public abstract Task BeginCompensationAsync(string suffix);

        /// <summary>
        /// Determines if online compensation can begin
        /// </summary>
        /// <returns><c>true</c> if online compensation can begin, otherwise <c>false</c></returns>
        public abstract bool CanBeginCompensation();

        /// <summary>
        /// Ends online gyro compensation.
        /// </summary>
        /// <returns></returns>
        public abstract Task EndCompensationAsync();

        /// <summary>
        /// Determines if online compensation can end
        /// </summary>
        /// <returns><c>true</c> if online compensation can end, otherwise <c>false</c></returns>
        public abstract bool CanEndCompensation();

        /// <summary>
        /// Start a new data file.
        /// </summary>
        /// <param name="lineNumber">Optional line number.</param>
        /// <param name="lineTag">Optional line tag.</param>
        /// <returns></returns>
        public abstract Task NewDataFileAsync(string lineNumber = null, string lineTag = null);

        /// <summary>
        /// Determines if a new data file can be created
        /// </summary>
        /// <returns><c>true</c> if a new data file can be created, otherwise <c>false</c></returns>
        public abstract bool CanNewDataFile();

        /// <summary>
        /// Starts a new data file.
        /// </summary>
        /// <param name="path">New log file path.</param>
        /// <returns></returns>
        public abstract Task NewLoggingPathAsync(string path);

        /// <summary>
        /// Determines if a new logging file path can be created.
        /// </summary>
        /// <returns><c>true</c> if a new logging file path can be created, otherwise <c>false</c></returns>
        public abstract bool CanNewLoggingPath();

        /// <summary>
        /// Save data file.
        /// </summary>
        /// <returns></returns>
        public abstract Task SaveAsync();

        /// <summary>
        /// Determines if a data file can be saved.
        /// </summary>
        /// <returns><c>true</c> if a data file can be saved, otherwise <c>false</c></returns>
        public abstract bool CanSave();

        /// <summary>
        /// Resets the calculations.
        /// </summary>
        /// <returns></returns>
        public abstract Task ResetAsync();

        /// <summary>
        /// Determines if the calculations can be reset.
        /// </summary>
        /// <returns><c>true</c> if the calculations can be reset, otherwise <c>false</c></returns>
        public abstract bool CanReset();

        /// <summary>
        /// Clean shutdown of data file and serial port.
        /// </summary>
        /// <returns></returns>
        public abstract Task StopAsync();

        /// <summary>
        /// Determines if the calculations can be stopped.
        /// </summary>
        /// <returns><c>true</c> if the calculations can be stopped, otherwise <c>false</c></returns>
        public abstract bool CanStop();

        /// <summary>
        /// Restart monitoring
        /// </summary>
        /// <returns></returns>
        public abstract Task RestartAsync();

        /// <summary>
        /// Determines if the calculations can be restarted.
        /// </summary>
        /// <returns><c>true</c> if the calculations can be restarted, otherwise <c>false</c></returns>
        public abstract bool CanRestart();

        /// <summary>
        /// Report current status.
        /// </summary>
        /// <returns></returns>
        public abstract Task ReportAsync();

        /// <summary>
        /// Determines if a status report can be made.
        /// </summary>
        /// <returns><c>true</c> if a status report can be made, otherwise <c>false</c></returns>
        public abstract bool CanReport();

        #endregion

        #region ITelvalorCaptureControl Members

        /// <summary>
        /// Start Capture.
        /// </summary>
        /// <returns></returns>
        public abstract Task StartCaptureAsync(string lineNumber = null, string lineTag = null);

        /// <summary>
        /// Determines if capture can be started.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanStartCapture();

        /// <summary>
        /// End Capture.
        /// </summary>
        public abstract Task EndCaptureAsync();

        /// <summary>
        /// Determines if capture can be ended.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanEndCapture();

        /// <summary>
        /// Clear Capture.
        /// </summary>
        /// <returns></returns>
        public abstract Task ClearCaptureAsync();

        /// <summary>
        /// Determines if capture can be cleared.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanClearCapture();

        /// <summary>
        /// Save Capture.
        /// </summary>
        /// <returns></returns>
        public abstract Task SaveCaptureAsync();

        /// <summary>
        /// Determines if capture can be saved.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanSaveCapture();
        #endregion

        #region Test Methods

        /// <summary>
        /// Test hooks: subclasses expose their calculation and network client factory.
        /// </summary>
        internal abstract IMagneticFieldCalculation MagneticFieldCalculation { get; }

        public abstract bool IsLocal { get; }

        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController networkService);

        #endregion
    }
}
