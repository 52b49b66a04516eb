/*
 * Edits a LocalLayback's settings through a working copy of its LocalLaybackConfig.
 * UpdateFromModel copies the model's config and turns the stored ids and indexes back into
 * guidance bodies, routes and segments. After that, each property setter writes its choice into
 * the copy, as an id, a segment index or a value model. HasChanges compares the copy with the
 * model's config, SaveChanges gives the model a new copy through ApplyConfig, and RevertChanges
 * rebuilds everything from the model. Choosing a different route drops that route's forced
 * segment, so a stale segment index is never kept for a new route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Caliburn.Micro;

using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.LaybackConnection.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;
using static ElleVo.NavViewCore.Routes.RouteHelpers;

namespace ElleVo.LaybackConnection.ViewModels
{
    internal class ConfigureLocalLaybackViewModel : ConfigureLaybackViewModel
    {
        /// <summary>
        /// LocalLayback must be assigned before UpdateFromModel runs, because UpdateFromModel reads
        /// the model's config and resolves ids through it.
        /// </summary>
        public ConfigureLocalLaybackViewModel(LocalLayback localLayback, DialogButtons buttons = DialogButtons.Close)
            : base(localLayback, buttons)
        {
            DisplayName = "Configure Local Layback";

            LocalLayback = localLayback;
            AvailableLaybackValueModels = new BindableCollection<Tuple<LaybackValueModelType, String>>(LaybackValueModelFactory.AvailableModels);
            LaybackRouteAlgorithmOptions = new BindableCollection<Tuple<LaybackRouteAlgorithm, String, String>>(RouteHelpers.LaybackRouteAlgorithmOptions);

            UpdateFromModel();
        }

        public LocalLayback LocalLayback { get; }

        /// <summary>
        /// This is read from the security flag on each access, so it follows the current user's
        /// rights rather than the rights when the dialog opened.
        /// </summary>
        public Boolean IsEnabled => Common.Security.IsSupervisor;

        public LocalLaybackConfig Config { get; private set; }

        /// <summary>
        /// The guidance object service is queried again on every read, so the list reflects the
        /// current items, filtered to guidance bodies.
        /// </summary>
        public IEnumerable<IGuidanceObject> BodySources => IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidanceBody);

        private IGuidanceBody hostGuidanceSource;
        public IGuidanceBody HostGuidanceSource
        {
            get { return hostGuidanceSource; }
            set
            {
                hostGuidanceSource = value;
                // A null selection, or one that is not IUniqueName, is stored as Guid.Empty in the
                // working config.
                Config.ReferenceGuidanceSourceId = (hostGuidanceSource as IUniqueName)?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(() => HostGuidanceSource);
            }
        }

        private IGuidanceBody touchdownMonitorGuidanceSource;
        public IGuidanceBody TouchdownMonitorGuidanceSource
        {
            get { return touchdownMonitorGuidanceSource; }
            set
            {
                touchdownMonitorGuidanceSource = value;
                Config.TouchdownMonitorGuidanceSourceId = (touchdownMonitorGuidanceSource as IUniqueName)?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(() => TouchdownMonitorGuidanceSource);
            }
        }

        public IEnumerable<IGuidanceObject> Routes => IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidanceRoute);

        private IGuidanceRoute laybackRoute = null;
        public IGuidanceRoute LaybackRoute
        {
            get { return laybackRoute; }
            set
            {
                laybackRoute = value;
                NotifyOfPropertyChange(() => LaybackRoute);
                // The route id goes into Config before the forced-segment flag is dropped, because
                // a segment index only means something for the route it was taken from.
                Config.LaybackRouteId = (laybackRoute as IUniqueName)?.Id ?? Guid.Empty;
                // Turning the flag off makes its setter clear LaybackForcedTrackedSegment, which
                // rewrites the forced index in Config.
                IsLaybackForcedTrackedSegment = false;
                NotifyOfPropertyChange(() => LaybackRouteSegments);
            }
        }

        /// <summary>
        /// A new collection is built on every read from the current route's segments, or left empty
        /// when there is no route, so the notification in the LaybackRoute setter is what makes
        /// bindings pick up the new list.
        /// </summary>
        public AddRangeObservableCollection<ISegment> LaybackRouteSegments => new AddRangeObservableCollection<ISegment>(laybackRoute?.Segments ?? Enumerable.Empty<ISegment>());

        private ISegment laybackForcedTrackedSegment = null;
        public ISegment LaybackForcedTrackedSegment
        {
            get { return laybackForcedTrackedSegment; }
            set
            {
                // An equal value returns early, so neither a notification nor an index rewrite
                // happens.
                if (laybackForcedTrackedSegment == value) return;

                laybackForcedTrackedSegment = value;
                // The segment is stored as its position in the route: the third segment gives 2.
                // With no route the index is -1.
                Config.LaybackForcedTrackedSegmentIdx = LaybackRoute?.IndexOf(laybackForcedTrackedSegment) ?? -1;
                NotifyOfPropertyChange(() => LaybackForcedTrackedSegment);
            }
        }

        private Boolean isLaybackForcedTrackedSegment = false;
        public Boolean IsLaybackForcedTrackedSegment
        {
            get { return isLaybackForcedTrackedSegment; }
            set
            {
                if (isLaybackForcedTrackedSegment == value) return;

                isLaybackForcedTrackedSegment = value;
                NotifyOfPropertyChange(() => IsLaybackForcedTrackedSegment);

                // Unchecking the option clears the chosen segment, and through it the index in
                // Config. Checking it leaves the segment unset until one is picked.
                if (!isLaybackForcedTrackedSegment)
                    LaybackForcedTrackedSegment = null;
            }
        }

        /// <summary>
        /// This has no backing field and reads and writes Config.OverrideGuidanceRoute directly.
        /// </summary>
        public Boolean OverrideLaybackStationing
        {
            get { return Config.OverrideGuidanceRoute; }
            set
            {
                Config.OverrideGuidanceRoute = value;
                NotifyOfPropertyChange(() => OverrideLaybackStationing);
            }
        }

        private IGuidanceRoute guidanceRoute = null;
        public IGuidanceRoute GuidanceRoute
        {
            get { return guidanceRoute; }
            set
            {
                guidanceRoute = value;
                NotifyOfPropertyChange(() => GuidanceRoute);
                Config.GuidanceRouteId = (guidanceRoute as IUniqueName)?.Id ?? Guid.Empty;
                IsGuidanceForcedTrackedSegment = false;
                NotifyOfPropertyChange(() => GuidanceRouteSegments);
            }
        }

        public AddRangeObservableCollection<ISegment> GuidanceRouteSegments => new AddRangeObservableCollection<ISegment>(guidanceRoute?.Segments ?? Enumerable.Empty<ISegment>());

        private Boolean isGuidanceForcedTrackedSegment = false;
        public Boolean IsGuidanceForcedTrackedSegment
        {
            get { return isGuidanceForcedTrackedSegment; }
            set
            {
                if (isGuidanceForcedTrackedSegment == value) return;

                isGuidanceForcedTrackedSegment = value;
                NotifyOfPropertyChange(() => IsGuidanceForcedTrackedSegment);

                if (!isGuidanceForcedTrackedSegment)
                    GuidanceForcedTrackedSegment = null;
            }
        }

        private ISegment guidanceForcedTrackedSegment = null;
        public ISegment GuidanceForcedTrackedSegment
        {
            get { return guidanceForcedTrackedSegment; }
            set
            {
                guidanceForcedTrackedSegment = value;
                // Unlike the layback counterpart, there is no equality check, so the index in
                // Config is recomputed and a notification raised on every assignment.
                Config.GuidanceForcedTrackedSegmentIdx = GuidanceRoute?.IndexOf(guidanceForcedTrackedSegment) ?? -1;
                NotifyOfPropertyChange(() => GuidanceForcedTrackedSegment);
            }
        }

        public BindableCollection<Tuple<LaybackValueModelType, String>> AvailableLaybackValueModels { get; }

        public LaybackValueModelType SelectedLaybackValueModelType
        {
            get { return Config.LaybackValueModel.Type; }
            set
            {
                // The check is against the working copy's type, so picking the type it already
                // holds keeps its value model.
                if (value == Config.LaybackValueModel.Type) return;

                // Picking a new type replaces the value model in Config with a new one from the
                // factory, which discards the old model's values. A matching editor screen is then
                // built for it.
                Config.LaybackValueModel = LaybackValueModelFactory.Create(value);
                LaybackValueModelViewModel = LaybackValueViewModelFactory.Create(Config.LaybackValueModel);
            }
        }

        private Screen laybackValueModelViewModel;
        public Screen LaybackValueModelViewModel
        {
            get { return laybackValueModelViewModel; }
            set
            {
                if (value == laybackValueModelViewModel) return;

                laybackValueModelViewModel = value;
                NotifyOfPropertyChange(() => LaybackValueModelViewModel);
            }
        }

        public BindableCollection<Tuple<LaybackRouteAlgorithm, String, String>> LaybackRouteAlgorithmOptions { get; }
        
        public LaybackRouteAlgorithm LaybackRouteAlgorithm
        {
            get { return Config.LaybackRouteAlgorithm; }
            set
            {
                // Setting the current algorithm again returns early, without a notification.
                if (Config.LaybackRouteAlgorithm == value) return;

                Config.LaybackRouteAlgorithm = value;
                NotifyOfPropertyChange(() => LaybackRouteAlgorithm);
            }
        }

        private DelegateResultCommand exportBargeTrackCommand;
        public ICommand ExportBargeTrackCommand
        {
            get
            {
                // The command is created on first access and then reused, and CanExportBargeTrack
                // decides whether it can run.
                if (exportBargeTrackCommand == null)
                    exportBargeTrackCommand = new DelegateResultCommand(ExportBargeTrack, CanExportBargeTrack);
                return exportBargeTrackCommand;
            }
        }

        private IEnumerable<IResult> ExportBargeTrack()
        {
            BargeTrackExportViewModel viewModel = new BargeTrackExportViewModel(LocalLayback);
            // This is a coroutine step that yields one result, which opens the export screen as a
            // dialog that sizes to its content and can be resized.
            yield return Framework.Results.Show.ScreenDialog(viewModel, null, new Dictionary<String, Object>
            {
                { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight },
                { "ResizeMode", System.Windows.ResizeMode.CanResize }
            });
        }

        public Boolean CanExportBargeTrack()
        {
            // Export is offered only when the layback has a node list with at least one node.
            return LocalLayback.LaybackNodes != null && LocalLayback.LaybackNodes.Any();
        }

        private void UpdateFromModel()
        {
            // Config is a new object built from the model's config, so edits stay out of the model
            // until SaveChanges.
            Config = new LocalLaybackConfig(LocalLayback.LocalLaybackConfig);

            // Each setter writes the id of the found body back into Config, or Guid.Empty when
            // none is found.
            HostGuidanceSource = LocalLayback.FindGuidanceBody(Config.ReferenceGuidanceSourceId);
            TouchdownMonitorGuidanceSource = LocalLayback.FindGuidanceBody(Config.TouchdownMonitorGuidanceSourceId);

            // The saved index is read before LaybackRoute is set, because the route setter can
            // clear the forced segment and overwrite this index in Config.
            var laybackForcedTrackedSegmentIdx = Config.LaybackForcedTrackedSegmentIdx;
            LaybackRoute = LocalLayback.FindGuidanceRoute(Config.LaybackRouteId);
            // With no route the segment stays null. The flag is then derived from whether a
            // segment was resolved.
            LaybackForcedTrackedSegment = LaybackRoute?.SegmentAtOrDefault(laybackForcedTrackedSegmentIdx);
            IsLaybackForcedTrackedSegment = LaybackForcedTrackedSegment != null;

            // This captures the index first for the same reason as for the layback route.
            var guidanceForcedTrackedSegmentIdx = Config.GuidanceForcedTrackedSegmentIdx;
            GuidanceRoute = LocalLayback.FindGuidanceRoute(Config.GuidanceRouteId);
            GuidanceForcedTrackedSegment = GuidanceRoute?.SegmentAtOrDefault(guidanceForcedTrackedSegmentIdx);
            IsGuidanceForcedTrackedSegment = GuidanceForcedTrackedSegment != null;

            LaybackValueModelViewModel = LaybackValueViewModelFactory.Create(Config.LaybackValueModel);
        }

        /// <summary>
        /// Changes count when the base class reports them or when the working config no longer
        /// equals the model's config.
        /// </summary>
        public override Boolean HasChanges() => base.HasChanges() || !Config.Equals(LocalLayback.LocalLaybackConfig);

        public override void SaveChanges()
        {
            // ApplyConfig runs only when something differs, and it receives a fresh copy rather
            // than Config, which stays the dialog's own working object.
            if (!Config.Equals(LocalLayback.LocalLaybackConfig))
                LocalLayback.ApplyConfig(new LocalLaybackConfig(Config));

            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            base.RevertChanges();
            // Reloading from the model discards the working copy and all selections made since the
            // last save.
            UpdateFromModel();
        }
    }
}
