/*
 * Edits the ordered list of heading sources attached to an observation provider through a working
 * copy, ObservationSources, which is rebuilt from the provider's source items in
 * OnObservationProviderChanged. Adding, removing and moving sources change only that copy and
 * resequence it. Nothing reaches the provider until Save. Save commits pending item edits, then
 * compares the copy with the provider's items to remove dropped sources, add new ones, re-sort
 * when the order differs and notify listeners. Revert undoes item edits and rebuilds the copy to
 * match the provider again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class EditHeadingProviderViewModel : EditObservationProviderViewModel<HeadingObservation>
    {
        private EditHeadingSourceViewModel selectedItem;
        /// <summary>
        /// The "Other" group of simulated heading choices, built once in the constructor and
        /// appended to AvailableSources.
        /// </summary>
        private ObservationSource otherSources;

        public EditHeadingProviderViewModel(ObservationProvider<HeadingObservation> observationProvider) : base(observationProvider)
        {
            // Each child runs AddSimulatedObservationCommand with a Type as its parameter, and
            // AddSimulatedObservation matches that Type to pick the strategy.
            otherSources = new ObservationSource() { Name = "Other" };
            otherSources.Children = new[] 
            { 
                new ObservationSource() { Name = "CMG", Command = AddSimulatedObservationCommand, CommandParameter = typeof(CmgHeading), IsSelectable = true },
                new ObservationSource() { Name = "Fixed", Command = AddSimulatedObservationCommand, CommandParameter = typeof(FixedHeading), IsSelectable = true }
            };
        }

        /// <summary>
        /// The unsaved working copy, in display order. It is replaced wholesale whenever the
        /// provider changes.
        /// </summary>
        public ObservableCollection<EditHeadingSourceViewModel> ObservationSources { get; protected set; }

        /// <summary>
        /// RemoveObservation and the move commands act on this item. Change notification is raised
        /// only when a different item is set.
        /// </summary>
        public EditHeadingSourceViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Checks the working copy rather than the saved provider list, so unsaved real-time
        /// sources count as using the data source. Items with simulated strategies never match.
        /// </summary>
        protected override bool InUse(DataSource dataSource)
        {
            foreach (var item in ObservationSources)
            {
                if (item.HeadingSource.ObservationStrategy is RealTimeObservationStrategy<HeadingObservation> strategy
                    && strategy.DataSource == dataSource)
                {
                    return true;
                }
            }

            return false;
        }

        public override IEnumerable<ObservationSource> AvailableSources
        {
            get
            {
                // The Other group is appended after the sources found for HeadingObservation.
                var sources = GetAvailableObservationSourceList(typeof(HeadingObservation));
                sources.Add(otherSources);
                return sources;
            }
        }

        public override Visibility HasCMinusO => Visibility.Visible;
        public override string CMinusOHeader => Strings.C_O;

        protected override void OnObservationProviderChanged()
        {
            ObservationSources = new ObservableCollection<EditHeadingSourceViewModel>();
            foreach (var source in ObservationProvider.SourceItems)
            {
                // The as cast yields null for any provider item that is not a HeadingSource.
                ObservationSources.Add(new EditHeadingSourceViewModel(source as HeadingSource));
            }
        }

        protected override void AddRealTimeObservation(DataSource<HeadingObservation> dataSource)
        {
            // A null data source adds nothing, but the base method is still called afterwards.
            if (dataSource != null)
            {
                var strategy = new RealTimeObservationStrategy<HeadingObservation>(dataSource);
                var source = new HeadingSource(Guid.NewGuid(), strategy);
                ObservationSources.Add(new EditHeadingSourceViewModel(source));
                SequencingService.Resequence(ObservationSources);
            }

            base.AddRealTimeObservation(dataSource);
        }


        protected override bool CanAddRealTimeObservation(DataSource<HeadingObservation> dataSource)
        {
            return true;
        }

        protected override void AddSimulatedObservation(Type type)
        {
            // The CMG strategy is given the body state provider's Geographic2DDataProvider. A Type
            // matching neither branch adds nothing, though resequencing still runs.
            if (type == typeof(CmgHeading))
            {
                var strategy = new SimulatedObservationStrategy<HeadingObservation, CmgHeading>(
                    new CmgHeading { Geographic2DDataProvider = ObservationProvider.BodyStateObservationProvider.Geographic2DDataProvider });
                var source = new HeadingSource(Guid.NewGuid(), strategy);
                ObservationSources.Add(new EditHeadingSourceViewModel(source));
            }
            else if (type == typeof(FixedHeading))
            {
                var strategy = new SimulatedObservationStrategy<HeadingObservation, FixedHeading>(new FixedHeading());
                var source = new HeadingSource(Guid.NewGuid(), strategy);
                ObservationSources.Add(new EditHeadingSourceViewModel(source));
            }

            SequencingService.Resequence(ObservationSources);
        }

        protected override bool CanAddSimulatedObservation(Type type)
        {
            return true;
        }

        protected override void RemoveObservation()
        {
            // Only an item actually in the copy is removed. Example: with three items, removing
            // the last (index 2) leaves a count of 2, so Clamp is called with bounds -1 and 1 and
            // the item now at index 1 is selected. Removing the only item gives bounds -1 and -1,
            // so no new item is selected.
            if (selectedItem is EditHeadingSourceViewModel item && ObservationSources.Contains(item))
            {
                var index = ObservationSources.IndexOf(item);
                ObservationSources.RemoveAt(index);
                index = index.Clamp(-1, ObservationSources.Count - 1);
                if (index != -1)
                {
                    SelectedItem = ObservationSources[index];
                }
            }

            SequencingService.Resequence(ObservationSources);
        }
        protected override bool CanRemoveObservation => selectedItem != null;

        protected override void MoveUp()
        {
            if (SelectedItem != null)
            {
                var index = ObservationSources.IndexOf(SelectedItem);
                if (index > 0)
                {
                    ObservationSources.Move(index, index - 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveUp => SelectedItem != null && ObservationSources.IndexOf(SelectedItem) != 0;

        protected override void MoveDown()
        {
            if (SelectedItem != null)
            {
                var index = ObservationSources.IndexOf(SelectedItem);
                // The index >= 0 check covers a selected item that IndexOf cannot find in the
                // copy.
                if (index >= 0 && index < ObservationSources.Count - 1)
                {
                    ObservationSources.Move(index, index + 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveDown => SelectedItem != null && ObservationSources.IndexOf(SelectedItem) != ObservationSources.Count - 1;

        public override void Save()
        {
            // Per-item edits are committed before the list comparison, so the source objects
            // compared below already hold the saved values.
            foreach (var item in ObservationSources)
            {
                if (item.CanSave)
                {
                    item.Save();
                }
            }

            var hasChanges = false;
            var sourceItems = new List<ObservationSource<HeadingObservation>>();
            foreach (var item in ObservationSources)
            {
                sourceItems.Add(item.ObservationSource);
            }

            // Except compares source objects with default equality, so a source is treated as
            // removed when its object no longer appears in the copy. Each removed source is
            // detached from the provider and then unloaded.
            var removedItems = ObservationProvider.SourceItems.Except(sourceItems).ToArray();
            if (removedItems.Any())
            {
                hasChanges = true;
                foreach (var item in removedItems)
                {
                    ObservationProvider.RemoveObservationSource(item);
                    item.Unload();
                    item.OnUnloaded();
                }
            }

            // Runs after the removals above. Sources created in this editor are attached to the
            // provider and loaded.
            var newItems = sourceItems.Except(ObservationProvider.SourceItems).ToArray();
            if (newItems.Any())
            {
                hasChanges = true;
                foreach (var item in newItems)
                {
                    ObservationProvider.AddObservationSource(item);
                    item.Load();
                    item.OnLoaded();
                }
            }

            var idChanges = false;
            // After the removals and additions above, the provider is expected to hold the same
            // sources as the copy. Comparing Ids position by position therefore detects a change
            // of order, which triggers SortSources.
            for (var i = 0; i < sourceItems.Count; i++)
            {
                if (sourceItems[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    idChanges = true;
                    break;
                }
            }

            if (idChanges)
            {
                hasChanges = true;
                ObservationProvider.SortSources();
            }

            // UpdateBestSource runs on every save, while listeners are notified only when sources
            // were added, removed or reordered.
            ObservationProvider.UpdateBestSource();
            if (hasChanges)
            {
                ObservationProvider.NotifySourcesChanged();
            }
        }
        public override bool CanSave
        {
            get
            {
                // A different count means sources were added or removed. Any change that keeps the
                // count, such as a reorder, makes this true only through some item's own CanSave.
                if (ObservationSources.Count != ObservationProvider.SourceItems.Count)
                {
                    return true;
                }

                foreach (var item in ObservationSources)
                {
                    if (item.CanSave)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public override void Revert()
        {
            // The base revert runs first, then each edited item reverts its own values.
            base.Revert();
            foreach (var item in ObservationSources)
            {
                if (item.CanSave)
                {
                    item.Revert();
                }
            }

            var sourceItems = new List<ObservationSource<HeadingObservation>>();
            foreach (var item in ObservationSources)
            {
                sourceItems.Add(item.ObservationSource);
            }

            // Sources deleted in the copy are appended at the end. Their place in the order is
            // restored below.
            var removedItems = ObservationProvider.SourceItems.Except(sourceItems).ToArray();
            if (removedItems.Any())
            {
                foreach (var item in removedItems)
                {
                    ObservationSources.Add(new EditHeadingSourceViewModel(item as HeadingSource));
                }
            }

            // Sources created since the last save are dropped, matched to their edit view model by
            // HeadingSource reference.
            var newItems = sourceItems.Except(ObservationProvider.SourceItems).ToArray();
            if (newItems.Any())
            {
                foreach (var item in newItems)
                {
                    var newItem = ObservationSources.FirstOrDefault(s => s.HeadingSource == item);
                    if (newItem != null)
                    {
                        ObservationSources.Remove(newItem);
                    }
                }
            }

            var idChanges = false;
            sourceItems.Clear();
            foreach (var item in ObservationSources)
            {
                sourceItems.Add(item.ObservationSource);
            }

            // Example: the provider holds A,B,C and the copy had B removed. Revert appends B,
            // giving A,C,B, and the Ids differ at index 1. The copy is then reordered by
            // SequenceNumber, which restores A,B,C when those numbers still follow the saved
            // order.
            for (var i = 0; i < sourceItems.Count; i++)
            {
                if (sourceItems[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    idChanges = true;
                    break;
                }
            }

            if (idChanges)
            {
                // The sorted order is taken into a list first because the collection is cleared
                // and refilled from it.
                var list = ObservationSources.OrderBy(s => s.SequenceNumber).ToList();
                ObservationSources.Clear();
                foreach (var item in list)
                {
                    ObservationSources.Add(item);
                }
            }
        }
    }
}
