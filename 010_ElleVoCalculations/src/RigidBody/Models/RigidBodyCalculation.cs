/*
 * Combines per-quantity calculations for position, elevation, heading, pitch-roll, heave,
 * velocities, track made good and angular rate into one rigid body calculation with a shared
 * configuration and data-source tree. The constructor builds a root DataSource holding the body
 * state result source and an Input node with the sub-calculations' sources. Config changes go
 * through UpdateConfig, which rebuilds and validates the config, pushes each section to its
 * sub-calculation and raises ConfigChanged. Load applies the current config, OnLoaded starts every
 * sub-calculation in the background, and Unload cancels and stops them. The getters, input/output
 * enumerations and XML helpers expose results and persistence.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;
using ElleVo.Calculations.RigidBody.ViewModels;
using System.Windows.Media;
using ElleVo.Framework;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.Calculations.RigidBody.Models
{
	public class RigidBodyCalculation : ICalculation, IUniqueName, ILoadable, IRigidBodyDataProvider, IFullContextDataSource, IResultantObservationDataSource, IRawObservationDataSource
	{		
        /// <summary>
        /// Written into the Type attribute of saved XML and checked against it on load;
        /// RigidBodyFactory returns null for any other value.
        /// </summary>
        public static readonly string CalculationType = "RigidBodyNew";
        public static readonly string CalculationTypeDisplayName = "Rigid Body (New)";
        internal static readonly string CalculationDescription = "Calculates the position, orientation and velocity of a rigid body.";
        /// <summary>
        /// Writes the Type attribute and nests the config as a child named Config;
        /// FromConfigXElement reads that same child back.
        /// </summary>
        internal static XElement ToConfigXElement(RigidBodyCalculation calculation, XName name)
        {
            return new XElement(name,
                new XAttribute("Type", CalculationType),
                RigidBodyConfig.ToXElement(calculation.Config, "Config")
            );
        }

        /// <summary>
        /// A null element gives null; otherwise the result is whatever RigidBodyConfig.FromXElement
        /// makes of the Config child.
        /// </summary>
        internal static RigidBodyConfig FromConfigXElement(XElement element)
        {
            return element is null
                ? null : RigidBodyConfig.FromXElement(element.Element("Config"));
        }
        public RigidBodyCalculation(ILogger logger)
            : this(new RigidBodyConfig(), logger)
        {
        }

        /// <summary>
        /// Stores the config as given, without EnsureValid or ApplyConfig, so sub-calculations get
        /// their settings only when Load or UpdateConfig runs.
        /// </summary>
        public RigidBodyCalculation(RigidBodyConfig config, ILogger logger)
		{
            Config = config;
            Logger = logger;
            DataSource = new DataSource(this);
            TextItem = null;
            ViewModelFactory = new RigidBodyViewModelFactory(this);
            // The unique name is built from Id, which reads Config, so Config must be assigned
            // before this line.
            BodyStateDataSource = NavViewCore.Observations.DataSourceFactory.CreateBodyStateSource(
                UniqueName.CreateForNamespace(Id, "BodyState", "Result", "Result"), 100);
            DataSource.AddChild(BodyStateDataSource);
            // Dialog and status view models are created on demand through these delegates. The
            // deactivate hook disposes the handed-out context when it is IDisposable.
            BodyStateDataSource.CreateConfigurationContext = () => new ConfigureRigidBodySaveableViewModel(this, DialogButtons.Save | DialogButtons.Apply);
            BodyStateDataSource.DeactivateConfigurationContext = (object o) => (o as IDisposable)?.Dispose();
            BodyStateDataSource.ViewConfigurationContext = () => new RigidBodyStatusViewModel(this);
            // Each sub-calculation receives this instance, and PitchRollCalculation reads
            // BodyStateDataSource.PitchRollDataSource in its constructor, so the body state source
            // must exist before these lines.
            Geographic2DCalculation = new Geographic2DCalculation(this);
            ElevationCalculation = new ElevationCalculation(this);
            HeadingCalculation = new HeadingCalculation(this);
            PitchRollCalculation = new PitchRollCalculation(this);
            HeaveCalculation = new HeaveCalculation(this);
            LinearVelocityCalculation = new LinearVelocityCalculation(this);
            AngularVelocityCalculation = new AngularVelocityCalculation(this);
            TrackMadeGoodCalculation = new TrackMadeGoodCalculation(this);
            AngularRateCalculation = new AngularRateCalculation(this);
            // Seven sources are placed under Input; track made good and angular rate get no node
            // here.
            var input = DataSource.AddChild("Input", "Input");
            input.AddChild(Geographic2DCalculation.DataSource);
            input.AddChild(ElevationCalculation.DataSource);
            input.AddChild(HeadingCalculation.DataSource);
            input.AddChild(PitchRollCalculation.DataSource);
            input.AddChild(HeaveCalculation.DataSource);
            input.AddChild(LinearVelocityCalculation.DataSource);
            input.AddChild(AngularVelocityCalculation.DataSource);
        }
        public RigidBodyConfig Config { get; private set; }
        public ILogger Logger { get; }
        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;
        /// <summary>
        /// Placeholder with an empty Id and no logger, listed first by
        /// GetAllRigidBodyDataProviders. It is built like any other instance, sub-calculations
        /// included.
        /// </summary>
        public static RigidBodyCalculation None { get; } = new RigidBodyCalculation(new RigidBodyConfig() { Id = Guid.Empty, Name = "None" }, null);
        public DataSource DataSource { get; }        
        public Color Color { get; set; }
        public TextItem TextItem { get; }
        public BodyStateDataSource BodyStateDataSource { get; }
        public Geographic2DCalculation Geographic2DCalculation { get; }
        public ElevationCalculation ElevationCalculation { get; }
        public HeadingCalculation HeadingCalculation { get; }
        public PitchRollCalculation PitchRollCalculation { get; }
        public HeaveCalculation HeaveCalculation { get; }
        public LinearVelocityCalculation LinearVelocityCalculation { get; }
        public AngularVelocityCalculation AngularVelocityCalculation { get; }
        public TrackMadeGoodCalculation TrackMadeGoodCalculation { get; }
        public AngularRateCalculation AngularRateCalculation { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; }
        public XElement ToXElement(XName name)
        {
            return ToConfigXElement(this, name);
        }
        /// <summary>
        /// A null element is ignored; otherwise the parsed config goes through UpdateConfig, which
        /// also ignores a null result.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            if (element is null)
            {
                return;
            }
            UpdateConfig(FromConfigXElement(element));
        }
        public event EventHandler ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
        public void UpdateConfig(RigidBodyConfig config)
        {
            if (config is null)
            {
                return;
            }
            // When Config.Equals reports the configs equal, nothing is applied and ConfigChanged
            // is not raised.
            if (Config.Equals(config))
            {
                return;
            }
            // The config is rebuilt and validated first, then its sections are applied, and only
            // then are listeners notified. ConfigChanged handlers therefore see sub-calculations
            // already updated.
            Config = new RigidBodyConfig(config);
            Config.EnsureValid();
            ApplyConfig(Config);
            NotifyConfigChanged();
        }
        /// <summary>
        /// Pushes each config section to the matching sub-calculation; shared by Load and
        /// UpdateConfig.
        /// </summary>
        void ApplyConfig(RigidBodyConfig config)
        {
            Geographic2DCalculation.UpdateConfig(config.Geographic2DCalculation);
            ElevationCalculation.UpdateConfig(config.ElevationCalculation);
            HeadingCalculation.UpdateConfig(config.HeadingCalculation);
            PitchRollCalculation.UpdateConfig(config.PitchRollCalculation);
            HeaveCalculation.UpdateConfig(config.HeaveCalculation);
            LinearVelocityCalculation.UpdateConfig(config.LinearVelocityCalculation);
            AngularVelocityCalculation.UpdateConfig(config.AngularVelocityCalculation);
            TrackMadeGoodCalculation.UpdateConfig(config.TrackMadeGoodConfig);
            AngularRateCalculation.UpdateConfig(config.AngularRateConfig);
        }
        /// <summary>
        /// Sub-calculations start one after another, each awaited before the next, so an exception
        /// from one leaves the later ones unstarted.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            await Geographic2DCalculation.StartAsync(cancellationToken);
            await ElevationCalculation.StartAsync(cancellationToken);
            await HeadingCalculation.StartAsync(cancellationToken);
            await PitchRollCalculation.StartAsync(cancellationToken);
            await HeaveCalculation.StartAsync(cancellationToken);
            await LinearVelocityCalculation.StartAsync(cancellationToken);
            await AngularVelocityCalculation.StartAsync(cancellationToken);
            await TrackMadeGoodCalculation.StartAsync(cancellationToken);
            await AngularRateCalculation.StartAsync(cancellationToken);
        }
        /// <summary>
        /// Stops in the same order as StartAsync, not in reverse; an exception likewise leaves the
        /// later ones running.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            await Geographic2DCalculation.StopAsync(cancellationToken);
            await ElevationCalculation.StopAsync(cancellationToken);
            await HeadingCalculation.StopAsync(cancellationToken);
            await PitchRollCalculation.StopAsync(cancellationToken);
            await HeaveCalculation.StopAsync(cancellationToken);
            await LinearVelocityCalculation.StopAsync(cancellationToken);
            await AngularVelocityCalculation.StopAsync(cancellationToken);
            await TrackMadeGoodCalculation.StopAsync(cancellationToken);
            await AngularRateCalculation.StopAsync(cancellationToken);
        }
        /// <summary>
        /// Applies the stored config without the equality check or the ConfigChanged event; this is
        /// how a config passed to the constructor reaches the sub-calculations.
        /// </summary>
        public void Load()
        {
            ApplyConfig(Config);
        }
        /// <summary>
        /// Created by OnLoaded and cancelled by Unload; it is null until OnLoaded runs, hence the
        /// null-conditional cancel.
        /// </summary>
        CancellationTokenSource _cts;
        public void OnLoaded()
        {
            _cts = new CancellationTokenSource();
            // StartAsync runs on the thread pool and is not awaited, so OnLoaded returns at once
            // and start failures are not observed here.
            Task.Run(() => StartAsync(_cts.Token));
        }
        public void Unload()
        {
            // The start token is cancelled first, then stopping runs in the background with no
            // token, so the stop sequence itself cannot be cancelled.
            _cts?.Cancel();
            Task.Run(() => StopAsync(CancellationToken.None));
        }
        public void OnUnloaded()
        {   
        }
        /// <summary>
        /// Each getter forwards systemTime and maxAge unchanged to its sub-calculation's
        /// GetObservation.
        /// </summary>
        public Geographic2DObservation GetGeographic2DObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return Geographic2DCalculation.GetObservation(systemTime, maxAge);
        }
        public ElevationObservation GetElevationObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return ElevationCalculation.GetObservation(systemTime, maxAge);
        }
        public HeadingObservation GetHeadingObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return HeadingCalculation.GetObservation(systemTime, maxAge);
        }
        public PitchRollObservation GetPitchRollObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return PitchRollCalculation.GetObservation(systemTime, maxAge);
        }
        public LinearVelocityObservation GetLinearVelocityObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return LinearVelocityCalculation.GetObservation(systemTime, maxAge);
        }
        public AngularVelocityObservation GetAngularVelocityObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return AngularVelocityCalculation.GetObservation(systemTime, maxAge);
        }
        public HeaveObservation GetHeaveObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            return HeaveCalculation.GetObservation(systemTime, maxAge);
        }

        /// <summary>
        /// Serialises under an element named Config, the same layout ToXElement gives any name.
        /// </summary>
        public string GetConfigData() => ToXElement("Config").ToString();

        public string GetTypeName() => typeof(RigidBodyCalculation).FullName;

        /// <summary>
        /// Lazily yields each sensor source's input data source, calculation by calculation in the
        /// Input node's order; track made good and angular rate contribute none.
        /// </summary>
        public IEnumerable<DataSource> GetInputDataSources()
        {
            foreach (var sensorSource in this.Geographic2DCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.ElevationCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.HeadingCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.PitchRollCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.HeaveCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.LinearVelocityCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
            foreach (var sensorSource in this.AngularVelocityCalculation.SourceItems)
            {
                yield return sensorSource.InputDataSource;
            }
        }

        /// <summary>
        /// Yields the seven body state result sources. The order differs from the input order, with
        /// heading directly after position and heave before elevation.
        /// </summary>
        public IEnumerable<DataSource> GetOutputDataSources()
        {
            yield return BodyStateDataSource.Geo2DDataSource;
            yield return BodyStateDataSource.HeadingDataSource;
            yield return BodyStateDataSource.PitchRollDataSource;
            yield return BodyStateDataSource.HeaveDataSource;
            yield return BodyStateDataSource.ElevationDataSource;
            yield return BodyStateDataSource.LinearVelocityDataSource;
            yield return BodyStateDataSource.AngularVelocityDataSource;
        }
    }
}
