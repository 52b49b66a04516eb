/*
 * Wraps a TransmitReportConfig for editing: each property reads and writes straight through to the
 * config, while selected data sources are kept as objects and stored back as their Guid ids. The
 * constructor resolves those ids against the supplied collections and builds four
 * observation-provider editors whose changes re-raise the selection flags. The flags enforce
 * exclusivity: an anchor spread source can be picked only when no position source or measurement
 * feed is set, the active and proposed spreads exclude each other, and TEL message selection is
 * allowed only when neither spread is chosen.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Calculations;
using ElleVo.IO.ImcaTelemetry.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Linq;

namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    internal class TransmitReportConfigViewModel : Common.ViewModel.BindableObject
    {
        /// <summary>
        /// These hold the selected objects, while the config holds only their ids, so the matching
        /// setters keep the two in step.
        /// </summary>
        private DataSource referenceBodyStateSource;
        private PointToRouteGuidance routeGuidanceCalc;
        private DataSource activeAnchorSpreadDataSource;
        private DataSource proposedAnchorSpreadDataSource;

        public TransmitReportConfigViewModel(
            ElleVo.IO.ImcaTelemetry.Models.TransmitReportConfig config,
            IObservableCollection<BodyStateDataSource> availableBodyDataSources,
            IObservableCollection<PointToRouteGuidance> availableRouteGuidanceCalcs,
            IObservableCollection<DataSource<AnchorSpreadObservation>> availableAnchorSpreadDataSources)
        {
            // Config is assigned first because the lookups below read its ids. An id with no match
            // in the collection, including Guid.Empty, leaves the selection null.
            Config = config;
            AvailableBodyDataSources = availableBodyDataSources ?? throw new ArgumentNullException(nameof(availableBodyDataSources));
            referenceBodyStateSource = AvailableBodyDataSources.FirstOrDefault(i => i.Id == Config.PositionDataSourceId);

            AvailableRouteGuidanceCalcs = availableRouteGuidanceCalcs ?? throw new ArgumentNullException(nameof(availableRouteGuidanceCalcs));
            routeGuidanceCalc = AvailableRouteGuidanceCalcs.FirstOrDefault(i => i.Id == Config.RouteGuidanceId);

            BathyDepthConfig = new ObservationDataProviderExConfigViewModel<ElevationObservation, Common.Units.Length>(
                config.BathyDepthConfig, 
                new Common.Units.ElevationStringConverter());
            // Each editor raises PropertyChanged when its settings change, and RefreshOptions then
            // re-announces the flags, because CanSelectAnchorSpread reads each editor's SourceType
            // from the config.
            BathyDepthConfig.PropertyChanged += (sender, args) => RefreshOptions();
            BathyAltitudeConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Common.Units.Length>(
                config.BathyAltitudeConfig, 
                new Common.Units.DistanceStringConverter());
            BathyAltitudeConfig.PropertyChanged += (sender, args) => RefreshOptions();
            BurialConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Common.Units.Length>(
                config.BurialConfig, 
                new Common.Units.DistanceStringConverter());
            BurialConfig.PropertyChanged += (sender, args) => RefreshOptions();
            TensionConfig = new ObservationDataProviderExConfigViewModel<ForceObservation, Common.Units.Force>(
                config.TensionConfig, 
                new Common.Units.ForceStringConverter());
            TensionConfig.PropertyChanged += (sender, args) => RefreshOptions();

            // Anchor spread selections resolve the same way, so an id that is not in the
            // collection yields null.
            AvailableAnchorSpreadDataSources = availableAnchorSpreadDataSources;
            activeAnchorSpreadDataSource = AvailableAnchorSpreadDataSources.FirstOrDefault(i => i.Id == Config.ActiveAnchorSpreadDataSourceId);
            proposedAnchorSpreadDataSource = AvailableAnchorSpreadDataSources.FirstOrDefault(i => i.Id == Config.ProposedAnchorSpreadDataSourceId);
        }

        public TransmitReportConfig Config { get; }

        public bool IsEnabled 
        { 
            get => Config.IsEnabled;
            set => Config.IsEnabled = value;
        }

        /// <summary>
        /// The getter reads a member marked obsolete, so the warning is suppressed around that line
        /// only. Writes are clamped, so a value below MinOutputInterval is stored as
        /// MinOutputInterval, and a value above MaxOutputInterval is stored as the maximum.
        /// </summary>
        public TimeSpan OutputInterval 
        { 
#pragma warning disable CS0612 // Type or member is obsolete
            get => Config.OutputInterval; 
#pragma warning restore CS0612 // Type or member is obsolete
            set => Config.OutputInterval = MathHelpers.Clamp(value,
                TransmitReportConfig.MinOutputInterval,
                TransmitReportConfig.MaxOutputInterval);
        }

        public string Descriptor
        {
            get => Config.Descriptor;
            set => Config.Descriptor = value;
        }

        public TimeSpan MaxAge
        {
            get => Config.MaxAge;
            set
            {
                // Returning on an equal value avoids raising a change notification when nothing
                // changed.
                if (Config.MaxAge == value) { return; }
                Config.MaxAge = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Raises change notifications for the three flags whose values depend on the
        /// measurement-feed source types.
        /// </summary>
        private void RefreshOptions()
        {
            NotifyOfPropertyChange(nameof(CanSelectActiveAnchorSpread));
            NotifyOfPropertyChange(nameof(CanSelectProposedAnchorSpread));
            NotifyOfPropertyChange(nameof(CanSelectTELMessage));
        }

        /// <summary>
        /// True only while neither an active nor a proposed anchor spread id is set.
        /// </summary>
        public bool CanSelectTELMessage =>
            Config.ActiveAnchorSpreadDataSourceId == Guid.Empty &&
            Config.ProposedAnchorSpreadDataSourceId == Guid.Empty;

        public IObservableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

        public DataSource ReferenceBodyDataSource
        {
            get { return referenceBodyStateSource; }
            set
            {
                if (referenceBodyStateSource == value) { return; }
                referenceBodyStateSource = value;
                // A null selection is stored as Guid.Empty, which the flag properties treat as
                // nothing selected. Refresh follows because CanSelectAnchorSpread depends on this
                // id.
                Config.PositionDataSourceId = referenceBodyStateSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
                Refresh();
            }
        }

        public IObservableCollection<PointToRouteGuidance> AvailableRouteGuidanceCalcs { get; }

        public PointToRouteGuidance RouteGuidanceCalc
        {
            get { return routeGuidanceCalc; }
            set
            {
                if (routeGuidanceCalc == value) { return; }
                routeGuidanceCalc = value;
                // Clearing the route guidance stores Guid.Empty in the config.
                Config.RouteGuidanceId = routeGuidanceCalc?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(CanSelectActiveAnchorSpread));
                NotifyOfPropertyChange(nameof(CanSelectProposedAnchorSpread));
                NotifyOfPropertyChange(nameof(CanSelectTELMessage));
            }
        }

        public ObservationDataProviderExConfigViewModel<ElevationObservation, Common.Units.Length> BathyDepthConfig { get; }
        public ObservationDataProviderExConfigViewModel<DistanceObservation, Common.Units.Length> BathyAltitudeConfig { get; }
        public ObservationDataProviderExConfigViewModel<DistanceObservation, Common.Units.Length> BurialConfig { get; }
        public ObservationDataProviderExConfigViewModel<ForceObservation, Common.Units.Force> TensionConfig { get; }
        public IObservableCollection<DataSource<AnchorSpreadObservation>> AvailableAnchorSpreadDataSources { get; }

        /// <summary>
        /// Anchor spread excludes every other feed. For example, with no position source but
        /// TensionConfig set to anything other than NoData, this is false, so neither spread can be
        /// chosen.
        /// </summary>
        private bool CanSelectAnchorSpread =>
            Config.PositionDataSourceId == Guid.Empty &&
            Config.BathyDepthConfig.SourceType == ObservationDataProviderSourceType.NoData &&
            Config.BathyAltitudeConfig.SourceType == ObservationDataProviderSourceType.NoData &&
            Config.BurialConfig.SourceType == ObservationDataProviderSourceType.NoData &&
            Config.TensionConfig.SourceType == ObservationDataProviderSourceType.NoData;

        /// <summary>
        /// Active and proposed spreads exclude each other: once a proposed id is stored, this stays
        /// false until that id is cleared back to Guid.Empty.
        /// </summary>
        public bool CanSelectActiveAnchorSpread =>
            Config.ProposedAnchorSpreadDataSourceId == Guid.Empty &&
            CanSelectAnchorSpread;

        public DataSource ActiveAnchorSpreadDataSource
        {
            get => activeAnchorSpreadDataSource;
            set
            {
                if (activeAnchorSpreadDataSource == value) { return; }
                activeAnchorSpreadDataSource = value;
                // Refresh runs after the id is stored so that CanSelectProposedAnchorSpread and
                // CanSelectTELMessage, which read this id, can be re-evaluated.
                Config.ActiveAnchorSpreadDataSourceId = activeAnchorSpreadDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
                Refresh();
            }
        }

        /// <summary>
        /// Mirrors CanSelectActiveAnchorSpread: this is blocked while an active spread id is
        /// stored.
        /// </summary>
        public bool CanSelectProposedAnchorSpread =>
            Config.ActiveAnchorSpreadDataSourceId == Guid.Empty &&
            CanSelectAnchorSpread;

        public DataSource ProposedAnchorSpreadDataSource
        {
            get => proposedAnchorSpreadDataSource;
            set
            {
                if (proposedAnchorSpreadDataSource == value) { return; }
                proposedAnchorSpreadDataSource = value;
                // As with the active spread, null maps to Guid.Empty, which lets active spread and
                // TEL message selection become available again if the other conditions hold.
                Config.ProposedAnchorSpreadDataSourceId = proposedAnchorSpreadDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
                Refresh();
            }
        }
    }
}
