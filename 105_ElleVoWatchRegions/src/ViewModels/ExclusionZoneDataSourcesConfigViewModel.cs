/*
 * Decides which guidance bodies and network-shared guidance calculations feed the exclusion zone,
 * and turns those choices into exclusion lists and WatchObjectConfig entries. UpdateFromModel
 * lists each top-level guidance object whose tree holds a GuidanceBody and each network-shared
 * calculation, wrapped in a reference view model tied to the current exclusion list. The parent
 * screen calls SaveChanges, which writes the exclusion lists into the shared ExcludedItems object
 * and the prediction settings into the shared WatchGroupConfig, and then GetWatchObjectConfigs to
 * build watch objects from what is marked used.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.WatchRegions.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
    static class GuidanceObjectExtensions
    {
        /// <summary>
        /// Depth-first search that returns true as soon as the object or a descendant is a
        /// GuidanceBody. Children of an object whose Id is in the fixed excluded set are not
        /// searched, though that object still counts if it is a GuidanceBody itself, because that
        /// check comes first.
        /// </summary>
        public static bool ThisOrChildIsGuidanceBody(this IGuidanceObject guidanceObject)
        {

            if (guidanceObject is GuidanceBody)
                return true;
            if (ExcludedGuidanceBodies.Contains(guidanceObject.Id))
                return false;
            foreach (var child in guidanceObject.Children)
                if (child.ThisOrChildIsGuidanceBody()) return true;
            return false;
        }

        /// <summary>
        /// Yields one deterministic Guid derived from a fixed name, recomputed on each enumeration.
        /// </summary>
        private static IEnumerable<System.Guid> ExcludedGuidanceBodies
        {
            get
            {
                yield return GuidHelpers.GenerateDeterministicGuid("AIS Targets");
            }
        }
    }

    class ExclusionZoneDataSourcesConfigViewModel : SaveableScreen
    {
        private readonly ExcludedItems _excludedItems;
        private readonly IGuidanceObjectService _service;
        private readonly IGuidanceServiceEx _guidanceService;
        private readonly WatchGroupConfig _config;
        private bool _usePrediction;
        private TimeSpan _predictionDuration;

        /// <summary>
        /// The WatchGroupConfig is the parent's working config, so the writes in SaveChanges land
        /// in the object the parent later stores.
        /// </summary>
        public ExclusionZoneDataSourcesConfigViewModel(ExcludedItems excludedItems, WatchGroupConfig config, IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService)
            : base(DialogButtons.OkCancelApply)
        {
            _excludedItems = excludedItems;
            _service = guidanceObjectService;
            _guidanceService = guidanceService;
            _config = config;

            // The collections must exist before UpdateFromModel, which clears and refills them.
            GuidanceObjects = new BindableCollection<GuidanceObjectReferenceViewModel>();
            GuidanceCalculations = new BindableCollection<GuidanceCalculationReferenceViewModel>();
            UpdateFromModel();
        }

        public ExcludedItems ExcludedItems => _excludedItems;

        private void UpdateFromModel()
        {
            UsePrediction = _config.UsePrediction;
            PredictionDuration = _config.PredictionDuration;
            GuidanceObjects.Clear();
            // Only top-level items are listed; bodies nested below them are reached through each
            // reference view model's Children.
            foreach (var guidanceObject in _service.Items.Where(s => s.ThisOrChildIsGuidanceBody()))
            {
                GuidanceObjects.Add(new GuidanceObjectReferenceViewModel(guidanceObject, _excludedItems.ExcludedGuidanceBodies));
            }

            GuidanceCalculations.Clear();
            foreach (var calculation in _guidanceService.Items.Where(s => s.IsNetworkShared))
            {
                GuidanceCalculations.Add(new GuidanceCalculationReferenceViewModel(calculation, _excludedItems.ExcludedGuidanceCalculations));
            }

        }

        public bool UsePrediction
        {
            get => _usePrediction;
            set
            {
                _usePrediction = value;
                NotifyOfPropertyChange();
            }
        }
        
        public TimeSpan PredictionDuration
        {
            get => _predictionDuration;
            set
            {
                _predictionDuration = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<GuidanceObjectReferenceViewModel> GuidanceObjects { get; }

        public BindableCollection<GuidanceCalculationReferenceViewModel> GuidanceCalculations { get; }

        /// <summary>
        /// Lazy and live: it rereads the reference view models on every enumeration, so it always
        /// reflects the current selections.
        /// </summary>
        private IEnumerable<System.Guid> ExcludedGuidanceBodies
        {
            get
            {
                foreach (var item in GuidanceObjects)
                {
                    foreach (var excludedItem in item.ExcludedItems)
                        yield return excludedItem;
                }
            }
        }
        
        /// <summary>
        /// A calculation counts as excluded exactly when it is not marked used; three shared
        /// calculations with one unticked give one excluded Id.
        /// </summary>
        private IEnumerable<System.Guid> ExcludedGuidanceCalculations
        {
            get
            {
                foreach (var item in GuidanceCalculations)
                {
                    if (!item.IsUsed)
                        yield return item.Id;
                }
            }
        }

        #region IChangeTrackingScreenEx
        public override bool HasChanges()
        {
            // Set comparison in both directions, so order and duplicates do not matter: stored {a,
            // b} against current {b, a} is no change, while current {a} leaves b over and reports
            // a change.
            if (ExcludedGuidanceBodies.Except(_excludedItems.ExcludedGuidanceBodies).Any() ||
                _excludedItems.ExcludedGuidanceBodies.Except(ExcludedGuidanceBodies).Any())
                return true;
            if (ExcludedGuidanceCalculations.Except(_excludedItems.ExcludedGuidanceCalculations).Any() ||
                _excludedItems.ExcludedGuidanceCalculations.Except(ExcludedGuidanceCalculations).Any())
                return true;
            if (UsePrediction != _config.UsePrediction ||
                PredictionDuration != _config.PredictionDuration)
                return true;
            return false;
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        public override void SaveChanges()
        {
            // ToList freezes the lazy properties; otherwise the stored lists would keep following
            // the view models after saving.
            _excludedItems.ExcludedGuidanceBodies = ExcludedGuidanceBodies.ToList();
            _excludedItems.ExcludedGuidanceCalculations = ExcludedGuidanceCalculations.ToList();
            _config.PredictionDuration = PredictionDuration;
            _config.UsePrediction = UsePrediction;
        }
        #endregion

        

        /// <summary>
        /// Recursive. An unused item yields nothing, not even for its children; a used GuidanceBody
        /// yields a watch object with a 10 s maximum age and a 10 m radius, and its used
        /// descendants add their own.
        /// </summary>
        private static IEnumerable<WatchObjectConfig> GetWatchObjects( GuidanceObjectReferenceViewModel item)
        {
            if (!item.IsUsed)
                yield break;
            if (item.Item is GuidanceBody)
            {
                yield return new WatchObjectConfig()
                {
                    Name = item.Name,
                    DataSourceId = item.Id,
                    GeometrySource = GeometrySource.Body,
                    IsEnabled = true,
                    MaxAge = TimeSpan.FromSeconds(10),
                    Radius = Length.FromMetres(10)
                };
            }
            foreach (var child in item.Children)
            {
                foreach (var watchObject in GetWatchObjects(child))
                    yield return watchObject;
            }
        }

        /// <summary>
        /// Body watch objects come first, in GuidanceObjects order, followed by one Guidance watch
        /// object per used calculation with the same 10 s and 10 m defaults.
        /// </summary>
        internal List<WatchObjectConfig> GetWatchObjectConfigs()
        {
            var result = new List<WatchObjectConfig>();

            foreach (var item in GuidanceObjects)
            {
                if (item.IsUsed)
                {
                    foreach (var wo in GetWatchObjects(item))
                        result.Add(wo);
                }
            }

            foreach (var item in GuidanceCalculations)
            {
                if (!item.IsUsed)
                    continue;

                result.Add(new WatchObjectConfig()
                {
                    Name = item.Name,
                    DataSourceId = item.Id,
                    GeometrySource = GeometrySource.Guidance,
                    IsEnabled = true,
                    MaxAge = TimeSpan.FromSeconds(10),
                    Radius = Length.FromMetres(10)
                });
            }
            return result;
        }
    }
}
