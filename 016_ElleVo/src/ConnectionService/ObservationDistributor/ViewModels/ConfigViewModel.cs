/*
 * Edits which data sources a BaseConfig covers, through a tree of data source view models. The
 * tree comes from the real-time observation service, given the Ids of the configured sources that
 * have a DataType. Every child selection change in the tree rewrites Config.DataSources from the
 * tree's items.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.ObservationDistributor.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.ConnectionService.ObservationDistributor.ViewModels
{
    class ConfigViewModel: Screen
    {
        public ConfigViewModel(BaseConfig config)
        {
            DisplayName = "Config";

            Config = config;

            DataSources = new ObservableCollection<DataSourceTreeViewModel>(RealTimeObservationService.Instance.GetDataSourceTreeViewModel(Config.DataSources.Where(i=>i.DataType!=null).Select(i => i.Id).ToHashSet()));

            foreach (var item in DataSources)
            {
                item.ChildSelectionChanged += OnSelectionChanged;
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Handlers are removed only when the screen closes, so a screen that is deactivated
            // but still open keeps updating Config.
            if (close)
            {
                foreach (var item in DataSources)
                {
                    item.ChildSelectionChanged -= OnSelectionChanged;
                }
            }
            base.OnDeactivate(close);
        }

        private void OnSelectionChanged(object? sender, EventArgs e)
        {
            // Keeps every item whose IsChecked is not false and replaces Config.DataSources with
            // the result instead of merging into it.
            Config.DataSources = (from ds in DataSources
                                  from item in ds.All
                                  select (ds, item))
                                 .Where(a => a.item.IsChecked != false)
                                 .Select(a => Models.DataSourceItem.Create(a.item.DataSource))
                                 .ToList();
        }

        public BaseConfig Config { get; }

        public ObservableCollection<DataSourceTreeViewModel> DataSources { get; }
    }
}
