/*
 * Edits one watch group's settings, watch objects and regions on a working WatchGroupConfig built
 * from WatchGroup.Config. The group itself stays untouched until SaveChanges. WatchObjects and
 * Regions hold one view model per entry of config.Objects and config.Regions. The add and remove
 * methods change both sides together, so the lists stay in step. Regions are added through
 * AddRegionCommand, whose string parameter names a GeometrySource; the command is enabled only
 * when that source has objects to draw from. HasChanges compares the working config with the
 * group's own config, SaveChanges hands the working config to WatchGroup.UpdateConfig, and
 * RevertChanges rebuilds from the group.
 */
namespace ElleVo.WatchRegions.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Caliburn.Micro;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Helpers;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.Framework;
    using ElleVo.Maps.ViewModels;
    using ElleVo.WatchRegions.Models;
    using ElleVo.Guidance.Models;

    internal class WatchGroupConfigViewModel : SaveableScreen
    {
        /// <summary>
        /// Working config that all setters write into. UpdateFromModel replaces it with a new
        /// instance built from WatchGroup.Config.
        /// </summary>
        private WatchGroupConfig config;

        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;

        private WatchObjectConfigViewModel selectedWatchObject;
        private RegionConfigViewModel selectedRegion;

        /// <summary>
        /// Wrap config.RegionGraphics and config.TriggeredRegionGraphics. They are recreated each
        /// time config is replaced.
        /// </summary>
        private PolygonEntityConfigExViewModel regionGraphicsViewModel;
        private PolygonEntityConfigExViewModel triggeredRegionGraphicsViewModel;

        public WatchGroupConfigViewModel(
            WatchGroup watchGroup,
            IGuidanceObjectService guidanceObjectService,
            IGuidanceServiceEx guidanceService)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.WatchGroup = watchGroup;

            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;

            this.WatchObjects = new BindableCollection<WatchObjectConfigViewModel>();
            this.Regions = new BindableCollection<RegionConfigViewModel>();

            this.UpdateFromModel();
        }

        public WatchGroup WatchGroup { get; }

        public Guid Id => this.WatchGroup.Id;

        public string Name
        {
            get => this.config.Name;
            set
            {
                if (this.config.Name == value)
                {
                    return;
                }

                this.config.Name = value;
                this.NotifyOfPropertyChange(nameof(this.Name));
            }
        }

        public bool IsEnabled
        {
            get => this.config.IsEnabled;
            set
            {
                if (this.config.IsEnabled == value)
                {
                    return;
                }

                this.config.IsEnabled = value;
                this.NotifyOfPropertyChange(nameof(this.IsEnabled));
            }
        }

        /// <summary>
        /// Choices for the AlarmMode picker: false means the alarm is raised inside the region, and
        /// true means it is raised outside. Each read yields new tuples.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> AlarmModeOptions
        {
            get
            {
                yield return Tuple.Create(false, "Inside region");
                yield return Tuple.Create(true, "Outside region");
            }
        }

        /// <summary>
        /// Bound to the Boolean half of an AlarmModeOptions entry. It stores that value in
        /// config.AlarmOutside.
        /// </summary>
        public bool AlarmMode
        {
            get => this.config.AlarmOutside;
            set
            {
                if (this.config.AlarmOutside == value)
                {
                    return;
                }

                this.config.AlarmOutside = value;
                this.NotifyOfPropertyChange(nameof(this.AlarmMode));
            }
        }

        public BindableCollection<WatchObjectConfigViewModel> WatchObjects { get; }

        public WatchObjectConfigViewModel SelectedWatchObject
        {
            get => this.selectedWatchObject;
            set
            {
                if (this.selectedWatchObject == value)
                {
                    return;
                }

                this.selectedWatchObject = value;
                this.NotifyOfPropertyChange(nameof(this.SelectedWatchObject));
            }
        }

        public BindableCollection<RegionConfigViewModel> Regions { get; }

        public RegionConfigViewModel SelectedRegion
        {
            get => this.selectedRegion;
            set
            {
                if (this.selectedRegion == value)
                {
                    return;
                }

                this.selectedRegion = value;
                this.NotifyOfPropertyChange(nameof(this.SelectedRegion));
            }
        }

        public PolygonEntityConfigExViewModel RegionGraphicsViewModel
        {
            get => this.regionGraphicsViewModel;
            set
            {
                if (this.regionGraphicsViewModel == value)
                {
                    return;
                }

                this.regionGraphicsViewModel = value;
                this.NotifyOfPropertyChange(nameof(this.RegionGraphicsViewModel));
            }
        }

        public PolygonEntityConfigExViewModel TriggeredRegionGraphicsViewModel
        {
            get => this.triggeredRegionGraphicsViewModel;
            set
            {
                if (this.triggeredRegionGraphicsViewModel == value)
                {
                    return;
                }

                this.triggeredRegionGraphicsViewModel = value;
                this.NotifyOfPropertyChange(nameof(this.TriggeredRegionGraphicsViewModel));
            }
        }

        public void AddObject()
        {
            // CreateNext gets the configs of every current object so it can produce the next
            // entry.
            var newIndex = WatchObjectConfig.CreateNext(this.WatchObjects.Select(i => i.Config));

            // The new config goes into both config.Objects and WatchObjects. This lets HasChanges
            // see the addition and keeps the view list aligned with the config.
            this.config.Objects.Add(newIndex);
            var value = new WatchObjectConfigViewModel(newIndex);

            this.WatchObjects.Add(value);
            this.SelectedWatchObject = value;
        }

        public void RemoveObject()
        {
            if (this.SelectedWatchObject == null)
            {
                return;
            }

            // Removes the object from the config first, then from the view list. The selection
            // then moves to the previous entry, or to null when the first entry was removed.
            this.config.Objects.Remove(this.SelectedWatchObject.Config);

            var startIndex = this.WatchObjects.IndexOf(this.SelectedWatchObject);
            this.WatchObjects.RemoveAt(startIndex);

            // Set the selected index to the entry before the one removed
            startIndex = MathHelpers.Clamp(startIndex - 1, -1, this.WatchObjects.Count - 1);
            this.SelectedWatchObject = startIndex != -1 ? this.WatchObjects[startIndex] : null;
        }

        private ICommand addRegionCommand;

        /// <summary>
        /// Created on first read and reused afterwards. The command parameter must be a
        /// GeometrySource member name such as "Static".
        /// </summary>
        public ICommand AddRegionCommand
        {
            get
            {
                if (this.addRegionCommand == null)
                {
                    this.addRegionCommand = new RelayCommand<string>(
                        param => this.AddRegion(param),
                        param => this.CanAddRegion(param));
                }

                return this.addRegionCommand;
            }
        }

        private void AddRegion(string addRegion)
        {
            // Enum.Parse throws for null or for a string that is neither a member name nor a
            // number, so a bad parameter fails here.
            var parsedSource = (GeometrySource)Enum.Parse(typeof(GeometrySource), addRegion);
            var newConfig = RegionConfig.CreateNext(
                this.Regions.Select(i => i.Config),
                parsedSource,
                this.guidanceObjectService,
                this.guidanceService);

            // As with objects, the new region goes into config.Regions as well as the Regions view
            // list, and is selected.
            this.config.Regions.Add(newConfig);
            var value = RegionConfigViewModel.Create(
                newConfig,
                this.guidanceObjectService,
                this.guidanceService);

            this.Regions.Add(value);
            this.SelectedRegion = value;
        }

        /// <summary>
        /// A Static region can always be added. Body and Line regions need at least one guidance
        /// object of the matching type, and Guidance regions need at least one guidance item. A
        /// numeric string such as "99" parses to an undefined value and returns false.
        /// </summary>
        public bool CanAddRegion(string addRegion)
        {
            var parsedSource = (GeometrySource)Enum.Parse(typeof(GeometrySource), addRegion);
            switch (parsedSource)
            {
                case GeometrySource.Static:
                    return true;
                case GeometrySource.Body:
                    return this.guidanceObjectService.AllGuidanceObjectsOfType<GuidanceBody>().Any();
                case GeometrySource.Guidance:
                    return this.guidanceService.Items.Any();
                case GeometrySource.Line:
                    return this.guidanceObjectService.AllGuidanceObjectsOfType<Guidance3DLine>().Any();
                default:
                    return false;
            }
        }

        public void RemoveRegion()
        {
            if (this.SelectedRegion == null)
            {
                return;
            }

            // Mirrors RemoveObject: the region leaves config.Regions and Regions, and the
            // selection steps back one entry.
            this.config.Regions.Remove(this.SelectedRegion.Config);

            var startIndex = this.Regions.IndexOf(this.SelectedRegion);
            this.Regions.RemoveAt(startIndex);

            // Set the selected index to the entry before the one removed
            startIndex = MathHelpers.Clamp(startIndex - 1, -1, this.Regions.Count - 1);
            this.SelectedRegion = startIndex != -1 ? this.Regions[startIndex] : null;
        }

        /// <summary>
        /// Discards edits by rebuilding config and every child view model from the group's stored
        /// config. The current SelectedWatchObject and SelectedRegion are not reset here.
        /// </summary>
        public void UpdateFromModel()
        {
            this.config = new WatchGroupConfig(this.WatchGroup.Config);

            this.WatchObjects.Clear();
            this.WatchObjects.AddRange(this.config.Objects.Select(i => new WatchObjectConfigViewModel(i)));

            this.Regions.Clear();
            this.Regions.AddRange(
                this.config.Regions.Select(i => RegionConfigViewModel.Create(
                    i,
                    this.guidanceObjectService,
                    this.guidanceService)));

            this.RegionGraphicsViewModel = new PolygonEntityConfigExViewModel(this.config.RegionGraphics);

            this.TriggeredRegionGraphicsViewModel = new PolygonEntityConfigExViewModel(this.config.TriggeredRegionGraphics);
        }

        /// <summary>
        /// Because add and remove also edit config's own lists, those lists are part of what Equals
        /// compares with the stored config.
        /// </summary>
        public override bool HasChanges() => this.config.Equals(this.WatchGroup.Config) == false;

        public override void SaveChanges()
        {
            // The config lists are rebuilt from the view models in display order before the config
            // is stored.
            this.config.Objects = this.WatchObjects.Select(i => i.Config).ToList();
            this.config.Regions = this.Regions.Select(i => i.Config).ToList();

            // IsUpdated is set on the working config before it is passed to
            // WatchGroup.UpdateConfig.
            this.config.IsUpdated = true;
            this.WatchGroup.UpdateConfig(this.config);

            // Rebuilding afterwards gives a fresh working config, so HasChanges is false until the
            // next edit.
            this.UpdateFromModel();
        }

        public override void RevertChanges() => this.UpdateFromModel();
    }
}
