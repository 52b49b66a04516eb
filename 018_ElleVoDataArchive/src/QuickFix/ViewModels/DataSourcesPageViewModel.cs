/*
 * Builds the data source page: a checkable tree of sources fetched from
 * RealTimeObservationService, with sources pre-checked from the Ids stored in QuickFixConfig.
 * Every selection change in the tree goes through UpdatePositionItems, which keeps three typed
 * lists (2D position, elevation and heading) in step with what is selected, and other view models
 * offer those lists as their source choices. HasChanges becomes true on any selection change and
 * false again when GetSelectedItems collects the checked Ids.
 */
using Caliburn.Micro;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class DataSourcesPageViewModel : Screen
    {
        readonly QuickFixConfig config;

        public DataSourcesPageViewModel(QuickFixConfig config)
        {
            this.config = config;
            DisplayName = "Data Sources";

            // Each list starts with the None entry so a binding can offer no source, and selected
            // sources are appended after it.
            Geographic2DSources = new BindableCollection<DataSource<Geographic2DObservation>>
            {
                DataSource<Geographic2DObservation>.None,
            };

            ElevationSources = new BindableCollection<DataSource<ElevationObservation>>
            {
                DataSource<ElevationObservation>.None,
            };

            HeadingSources = new BindableCollection<DataSource<HeadingObservation>>
            {
                DataSource<HeadingObservation>.None,
            };
        }

        public ObservableCollection<DataSourceTreeViewModel> AvailableDataSources { get; private set; }

        protected override void OnInitialize()
        {
            ResetDataSources();
            base.OnInitialize();
        }

        /// <summary>
        /// Handlers are removed only on a real close, so a screen that is merely deactivated keeps
        /// tracking selection changes.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close==true)
            {
                foreach(var ds in AvailableDataSources)
                {
                    ds.ChildSelectionChanged -= OnSelectionChanged;
                }
            }
            base.OnDeactivate(close);
        }   

        void ResetDataSources()
        {
            // The tree is fetched anew on each reset, and every root node is subscribed so
            // selection changes below it reach OnSelectionChanged.
            AvailableDataSources = RealTimeObservationService.Instance.GetDataSourceTreeViewModel();

            foreach (var ds in AvailableDataSources)
            {
                ds.ChildSelectionChanged += OnSelectionChanged;
            }

            var updateList = new List<DataSourceTreeViewModel>();

            if (config.DataSourceIds != null)
            {
                // For each stored Id, the first root whose All holds a matching item wins and the
                // search of further roots stops; Ids that match nothing are skipped. The item is
                // checked and passed to UpdatePositionItems directly instead of waiting for an
                // event.
                foreach (var src in config.DataSourceIds)
                {
                    foreach (var ds in AvailableDataSources)
                    {
                        var item = ds.All.FirstOrDefault(i => i.Id == src);
                        if (item != null)
                        {
                            item.SetIsChecked(true);
                            updateList.Add(item);
                            UpdatePositionItems(item);
                            break;
                        }
                    }
                }
            }

            // After every stored Id has been checked, the checked items are visited in reverse
            // order and each one's IsChecked is reset to what DetermineCheckState returns.
            foreach (var item in updateList.BackwardsIterator())
            {
                item.SetIsChecked(item.DetermineCheckState());
            }

            NotifyOfPropertyChange(nameof(AvailableDataSources));
        }

        void OnSelectionChanged(object sender, EventArgs e)
        {
            // The sender is cast with as, so a sender that is not a DataSourceTreeViewModel
            // arrives as null and is ignored there, but HasChanges is still set.
            UpdatePositionItems(sender as DataSourceTreeViewModel);
            HasChanges = true;
        }

        public bool HasChanges { get; private set; }
        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DSources { get; }
        public BindableCollection<DataSource<ElevationObservation>> ElevationSources { get; }
        public BindableCollection<DataSource<HeadingObservation>> HeadingSources { get; }

        void UpdatePositionItems(DataSourceTreeViewModel item)
        {
            if (item == null) return;

            // Dispatches on the runtime type of the item's DataSource: a selected item is appended
            // to its typed list and a deselected one is removed. A source of any other type goes
            // into none of the lists, and removing a source that is not in a list does nothing.
            switch (item.DataSource)
            {
                case DataSource<Geographic2DObservation> position:
                    if (item.IsSelected)
                    {
                        Geographic2DSources.Add(position);
                    }
                    else
                    {
                        Geographic2DSources.Remove(position);
                    }
                    
                    break;
                case DataSource<ElevationObservation> elevation:
                    if (item.IsSelected)
                    {
                        ElevationSources.Add(elevation);
                    }
                    else
                    {
                        ElevationSources.Remove(elevation);
                    }

                    break;
                case DataSource<HeadingObservation> heading:
                    if (item.IsSelected)
                    {
                        HeadingSources.Add(heading);
                    }
                    else
                    {
                        HeadingSources.Remove(heading);
                    }

                    break;
            }
        }

        /// <summary>
        /// Resets HasChanges, then flattens every node of every root and returns, in tree order,
        /// the Ids of those whose IsChecked is anything other than false.
        /// </summary>
        public List<Guid> GetSelectedItems()
        {
            HasChanges = false;
            var dsTree = AvailableDataSources
                .SelectMany(ds => ds.All, (ds, item) => new {ds, item})
                .Where(a => a.item.IsChecked != false).Select(a => a.item.DataSource.Id);

            return dsTree.ToList();
        }
    }
}
