/*
 * Edits the exclusion zone watch group: snooze settings, the list of regions, region graphics and,
 * through a child ExclusionZoneDataSourcesConfigViewModel, which guidance bodies and calculations
 * are watched. UpdateFromModel builds a working WatchGroupConfig from WatchGroup.Config and hands
 * that same instance to the child, so edits from both screens land in _config. HasChanges asks the
 * child first, then compares _config with WatchGroup.Config. SaveChanges lets the child write
 * first, then assembles a LocalExclusionConfig, passes it to the service, saves it and reloads
 * everything from the model.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Guidance;
using ElleVo.WatchRegions.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.WatchRegions.ViewModels
{
    /// <summary>
    /// Has no dialog buttons of its own; ExclusionZonesConfigViewModel calls its HasChanges and
    /// SaveChanges as part of its own.
    /// </summary>
    internal class ExclusionZoneConfigViewModel : SaveableScreen
    {
        /// <summary>
        /// Replaced on every UpdateFromModel; the property setters write into this object, not into
        /// WatchGroup.Config.
        /// </summary>
        private WatchGroupConfig _config;
        /// <summary>
        /// The service's ExcludedItems object, passed to the data sources screen, which overwrites
        /// its lists when it saves.
        /// </summary>
        private readonly ExcludedItems _excludedItems;
        private readonly IGuidanceObjectService _guidanceObjectService;
        private readonly IGuidanceServiceEx _guidanceService;
        private readonly IExclusionZoneService _exclusionZoneService;
        private ExclusionZoneDataSourcesConfigViewModel _dataSourcesConfigViewModel;
        private RegionConfigViewModel _selectedRegion;
        private PolygonEntityConfigExViewModel _regionGraphicsViewModel;
        private PolygonEntityConfigExViewModel _triggeredRegionGraphicsViewModel;
        private RelayCommand<string> _addRegionCommand;

        /// <summary>
        /// Fields and the Regions collection are set before UpdateFromModel, because it reads
        /// WatchGroup and _excludedItems and clears Regions.
        /// </summary>
        public ExclusionZoneConfigViewModel(
            IExclusionZoneService exclusionZoneService, 
            IGuidanceObjectService guidanceObjectService, 
            IGuidanceServiceEx guidanceService)
            :base(DialogButtons.None)
        {
            WatchGroup = exclusionZoneService.WatchGroup;
            _exclusionZoneService = exclusionZoneService;
            _excludedItems = exclusionZoneService.ExcludedItems;
            _guidanceObjectService = guidanceObjectService;
            _guidanceService = guidanceService;
            Regions = new BindableCollection<RegionConfigViewModel>();

            UpdateFromModel();
        }

        /// <summary>
        /// Snooze settings live only in _config, so any edit here is caught by the Equals
        /// comparison in HasChanges.
        /// </summary>
        public bool SnoozeEnabled
        {
            get { return _config.SnoozeEnabled; }
            set
            {
                _config.SnoozeEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public TimeSpan SnoozeTime
        {
            get { return _config.SnoozeTime; }
            set
            {
                _config.SnoozeTime = value;
                NotifyOfPropertyChange();
            }
        }

        public ExclusionZoneDataSourcesConfigViewModel DataSourcesConfigViewModel
        {
            get { return _dataSourcesConfigViewModel; }
            set
            {
                _dataSourcesConfigViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<RegionConfigViewModel> Regions { get;  }

        public RegionConfigViewModel SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                if (_selectedRegion == value)
                    return;
                _selectedRegion = value;
                
                NotifyOfPropertyChange();
            }
        }

        public PolygonEntityConfigExViewModel RegionGraphicsViewModel
        {
            get => _regionGraphicsViewModel;
            set
            {
                if (_regionGraphicsViewModel == value)
                    return;
                _regionGraphicsViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        public PolygonEntityConfigExViewModel TriggeredRegionGraphicsViewModel
        {
            get => _triggeredRegionGraphicsViewModel;
            set
            {
                if (_triggeredRegionGraphicsViewModel == value)
                    return;
                _triggeredRegionGraphicsViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Built on first access. The parameter is a GeometrySource name such as "Static", and
        /// CanAddRegion decides whether the matching command is enabled.
        /// </summary>
        public ICommand AddRegionCommand => _addRegionCommand ?? (_addRegionCommand = new RelayCommand<string>(
            param => AddRegion(param),
            param => CanAddRegion(param)));

        private void AddRegion(string addRegion)
        {
            // Enum.Parse throws if the parameter is not a GeometrySource name.
            var geometrySource = (GeometrySource) Enum.Parse(typeof(GeometrySource), addRegion);
            // CreateNext receives the configs of all current regions. The new config goes into
            // both _config.Regions and Regions so the two lists stay in step, and the new region
            // becomes selected.
            var config = RegionConfig.CreateNext(Regions.Select(i => i.Config), geometrySource, _guidanceObjectService, _guidanceService);
            _config.Regions.Add(config);
            var viewModel = RegionConfigViewModel.Create(config, _guidanceObjectService, _guidanceService);
            Regions.Add(viewModel);
            SelectedRegion = viewModel;
        }

        public bool CanAddRegion(string addRegion)
        {
            var geometrySource = (GeometrySource)Enum.Parse(typeof(GeometrySource), addRegion);
            // A source is offered only when there is something to attach to: a guidance body, a
            // network-shared calculation or a 3D line. Static regions are always allowed, and
            // unknown values never are.
            switch (geometrySource)
            {
                case GeometrySource.Body:
                    return _guidanceObjectService.AllGuidanceObjectsOfType<GuidanceBody>().Any();
                case GeometrySource.Guidance:
                    return _guidanceService.Items.Any(s => s.IsNetworkShared);
                case GeometrySource.Line:
                    return _guidanceObjectService.AllGuidanceObjectsOfType<Guidance3DLine>().Any();
                case GeometrySource.Static:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Removes the selected region from _config and from Regions, then selects the item before
        /// it. Example: with [A, B, C] and B selected, B goes and A at index 0 is selected;
        /// removing A from [A, B] gives index -1, so nothing stays selected.
        /// </summary>
        public void RemoveRegion()
        {
            if (SelectedRegion == null)
                return;
            _config.Regions.Remove(SelectedRegion.Config);
            var indexToRemove = Regions.IndexOf(SelectedRegion);
            Regions.RemoveAt(indexToRemove);
            indexToRemove--;
            // Clamping to -1..Count-1 also covers an emptied list, where Count-1 is itself -1.
            indexToRemove = indexToRemove.Clamp(-1, Regions.Count - 1);
            // When nothing is selected, SelectedRegion is cleared.
            SelectedRegion = indexToRemove != -1 ? Regions[indexToRemove] : null;
        }

        public WatchGroup WatchGroup { get; }


        /// <summary>
        /// Discards every edit by rebuilding _config, the data sources child, the region view
        /// models and both graphics view models from WatchGroup.Config. The child gets this same
        /// _config instance, so its prediction settings and _config stay linked.
        /// </summary>
        public void UpdateFromModel()
        {
            _config = new WatchGroupConfig(WatchGroup.Config);
            DataSourcesConfigViewModel =  new ExclusionZoneDataSourcesConfigViewModel(_excludedItems, _config, _guidanceObjectService, _guidanceService);
            Regions.Clear();
            Regions.AddRange(_config.Regions.Select(i => RegionConfigViewModel.Create(i, _guidanceObjectService, _guidanceService)));
            RegionGraphicsViewModel = new PolygonEntityConfigExViewModel(_config.RegionGraphics);
            TriggeredRegionGraphicsViewModel = new PolygonEntityConfigExViewModel(_config.TriggeredRegionGraphics);
        }

        public override bool HasChanges()
        {
            //the only difference between Config and DataSourcesConfigViewModel entries is the watch objects
            //which are updated when we save.
            if (DataSourcesConfigViewModel.HasChanges())
                return true;

            // Snooze, regions and graphics edits are caught here by comparing the working config
            // with the stored one.
            return !_config.Equals(WatchGroup.Config);
        }

        public override void SaveChanges()
        {
            // Must run first: it writes the exclusion lists into _excludedItems and the prediction
            // settings into _config before they are copied below.
            DataSourcesConfigViewModel.SaveChanges();
            _config.Objects = DataSourcesConfigViewModel.GetWatchObjectConfigs();
            // Regions is taken as the source of truth, so the region order follows the list on
            // screen.
            _config.Regions = Regions.Select(i => i.Config).ToList();

            // Combines the current service config, this watch group and new lists filled from the
            // child's exclusions into one update for the service.
            var config = new LocalExclusionConfig();
            config.Config = _exclusionZoneService.Config;
            config.WatchGroupConfig = new ExclusionWatchGroupConfig(_config);
            config.ExcludedItems = new ExcludedItems();
            config.ExcludedItems.ExcludedGuidanceBodies.AddRange(DataSourcesConfigViewModel.ExcludedItems.ExcludedGuidanceBodies);
            config.ExcludedItems.ExcludedGuidanceCalculations.AddRange(DataSourcesConfigViewModel.ExcludedItems.ExcludedGuidanceCalculations);
            _exclusionZoneService.IsUpdated = true;
            _exclusionZoneService.UpdateConfig(config);
            _exclusionZoneService.SaveConfig();
            // Reloads so the screen reflects the model after the update and later change checks
            // start from it.
            UpdateFromModel();
        }
        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
