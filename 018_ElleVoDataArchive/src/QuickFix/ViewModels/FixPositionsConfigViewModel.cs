/*
 * Edits a list of fix position configurations, each of which picks a 2D position source, an
 * elevation source and a heading source. The outer screen keeps its Items view models and the
 * configItems model list in step on Add and Remove, and both actions are allowed only for
 * supervisors. Each item view model offers as choices the live lists owned by the shared
 * DataSourcesPageViewModel, so what is selected on that page decides what can be picked here. The
 * chosen source Ids are written straight back into the item's FixPositionConfig.
 */
using Caliburn.Micro;
using ElleVo.DataArchive.QuickFix.Models;
using System;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class FixPositionsConfigViewModel : Screen, IAddRemove
    {
        readonly List<FixPositionConfig> configItems;
        readonly DataSourcesPageViewModel dataSourceViewModel;
        FixPositionConfigViewModel selectedItem;

        public FixPositionsConfigViewModel(List<FixPositionConfig> configItems, DataSourcesPageViewModel dataSourceViewModel)
        {
            DisplayName = "Spatial";
            this.configItems = configItems;
            this.dataSourceViewModel = dataSourceViewModel;
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.All, this);
            Items = new BindableCollection<FixPositionConfigViewModel>();
        }

        protected override void OnInitialize()
        {
            // Item view models are built here and not in the constructor, and each one resolves
            // its stored source Ids against the data source lists at the moment it is created.
            Items.AddRange(configItems.Select(s => new FixPositionConfigViewModel(s, dataSourceViewModel)));
            base.OnInitialize();
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        public BindableCollection<FixPositionConfigViewModel> Items { get; set; }

        public FixPositionConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Remove is enabled only while an item is selected, so Remove itself does not check
        /// SelectedItem for null.
        /// </summary>
        public bool CanRemove()
        {
            return SelectedItem != null && Security.IsSupervisor;
        }

        public void Remove()
        {
            // The model is removed from the list the caller passed in, so whoever owns that list
            // sees the change.
            configItems.Remove(SelectedItem.Model);
            Items.Remove(SelectedItem);
            
        }

        public bool CanAdd() => Security.IsSupervisor;

        public void Add()
        {
            // A new config starts with default values and is appended to both lists so they stay
            // in the same order.
            var item = new FixPositionConfig();
            configItems.Add(item);
            Items.Add(new FixPositionConfigViewModel(item, dataSourceViewModel));
        }
    }

    class FixPositionConfigViewModel : PropertyChangedBase
    {
        readonly FixPositionConfig model;
        readonly DataSourcesPageViewModel dataSourceViewModel;
        DataSource<Geographic2DObservation> geographic2DSource;
        DataSource<ElevationObservation> elevationSource;
        DataSource<HeadingObservation> headingSource;

        public FixPositionConfigViewModel(FixPositionConfig model, DataSourcesPageViewModel dataSourceViewModel)
        {
            this.model = model;
            this.dataSourceViewModel = dataSourceViewModel;

            // Each Id is looked up only once, here. If that source is not in the shared list at
            // this moment, for example because it is not selected on the data sources page, the
            // field stays null while the model keeps its Id.
            geographic2DSource = Geographic2DSources.FirstOrDefault(i => i.Id == model.Geographic2DSourceId);
            elevationSource = ElevationSources.FirstOrDefault(i => i.Id == model.ElevationSourceId);
            headingSource = HeadingSources.FirstOrDefault(i => i.Id == model.HeadingSourceId);
        }

        public FixPositionConfig Model => model;

        public string Name
        {
            get => model.Name;
            set
            {
                model.Name = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// These return the shared collections themselves, so additions and removals on the data
        /// sources page show up in this item's choices.
        /// </summary>
        public IObservableCollection<DataSource<Geographic2DObservation>> Geographic2DSources => dataSourceViewModel.Geographic2DSources;

        public IObservableCollection<DataSource<ElevationObservation>> ElevationSources => dataSourceViewModel.ElevationSources;

        public IObservableCollection<DataSource<HeadingObservation>> HeadingSources => dataSourceViewModel.HeadingSources;

        public DataSource<Geographic2DObservation> Geographic2DSource
        {
            get => geographic2DSource;
            set
            {
                geographic2DSource = value;
                // A null choice is stored as Guid.Empty.
                model.Geographic2DSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public DataSource<ElevationObservation> ElevationSource
        {
            get => elevationSource;
            set
            {
                elevationSource = value;
                model.ElevationSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public DataSource<HeadingObservation> HeadingSource
        {
            get => headingSource;
            set
            {
                headingSource = value;
                model.HeadingSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public bool AutoCreateWaypoint
        {
            get => model.AutoCreateWaypoint;
            set
            {
                model.AutoCreateWaypoint = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
