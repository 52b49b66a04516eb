/*
 * Edits the elevation sources of one observation provider, together with a vertical speed filter
 * period held by an optional calculation object. Edits happen on a local list of per-source view
 * models that is built when the provider is set. Add, remove and move change only that list and
 * then renumber it through SequencingService.Resequence. Save writes the filter period, saves each
 * changed source, then compares the local list with the provider's SourceItems to remove, add and
 * re-sort sources. Revert brings the local list back to the provider's state, and CanSave compares
 * the two sides to decide whether anything is pending.
 */
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Properties;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Calculations.ViewModels
{
    public class EditElevationProviderViewModel : EditObservationProviderViewModel<ElevationObservation>
    {
        /// <summary>
        /// May be null; then the period stays 0, filter options are hidden and the reset command
        /// stays disabled.
        /// </summary>
        IHaveVerticalSpeedFilter calc;
        EditElevationSourceViewModel selectedItem;
        /// <summary>
        /// Group node appended to AvailableSources; it holds entries that create simulated sources
        /// rather than sources bound to a data source.
        /// </summary>
        ObservationSource otherSources;
        int verticalSpeedFilterPeriod;

        public EditElevationProviderViewModel(ObservationProvider<ElevationObservation> observationProvider, IHaveVerticalSpeedFilter calc)
            : base(observationProvider)
        {
            this.calc = calc;
            // Local copy of the period; it is written back to calc only on Save, which lets
            // CanSave detect a pending change.
            VerticalSpeedFilterPeriod = calc != null ? calc.VerticalSpeedFilterPeriod : 0;

            otherSources = new ObservationSource() { Name = "Other" };

            // The Fixed entry runs AddSimulatedObservationCommand with typeof(FixedElevation) as
            // its parameter, which ends up in AddSimulatedObservation below.
            otherSources.Children = new ObservationSource[]
            {               
                new ObservationSource() { Name = "Fixed", Command = AddSimulatedObservationCommand, CommandParameter=typeof(FixedElevation), IsSelectable=true }
            };
        }

        /// <summary>
        /// Working list edited by the dialog; its order is the proposed source order, and it is
        /// applied to ObservationProvider.SourceItems only on Save.
        /// </summary>
        public ObservableCollection<EditElevationSourceViewModel> ObservationSources { get; protected set; }

        public EditElevationSourceViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Checks the working list, not the provider, so a data source counts as used as soon as a
        /// real-time source for it is added locally, even before Save. Simulated sources fail the
        /// cast and never match.
        /// </summary>
        protected override bool InUse(DataSource dataSource)
        {
            foreach (var source in ObservationSources)
            {
                var realTime = source.ElevationSource.ObservationStrategy as RealTimeObservationStrategy<ElevationObservation>;
                if (realTime != null && realTime.DataSource == dataSource)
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
                // The Other group is always placed after the sources offered for
                // ElevationObservation.
                var list = GetAvailableObservationSourceList(typeof(ElevationObservation));
                list.Add(otherSources);
                return list;
            }
        }

        public override Visibility HasCMinusO
        {
            get { return Visibility.Visible; }
        }

        public override string CMinusOHeader
        {
            get
            {
                return LocalizedResources.Strings.C_O;
            }
        }
        public override Visibility HasSensorOffset
        {
            get { return Visibility.Visible; }
        }

        public int VerticalSpeedFilterPeriod
        {
            get { return verticalSpeedFilterPeriod; }
            set
            {
                verticalSpeedFilterPeriod = value;
                RaisePropertyChanged("VerticalSpeedFilterPeriod");
            }
        }

        public bool ShowFilterOptions
        {
            get { return calc != null; }
        }

        protected override void OnObservationProviderChanged()
        {
            // One view model per provider source in the provider's order, so positions start
            // aligned with SourceItems for the index-by-index comparisons in Save and Revert.
            ObservationSources = new ObservableCollection<EditElevationSourceViewModel>();

            foreach (var source in ObservationProvider.SourceItems)
            {
                ObservationSources.Add(new EditElevationSourceViewModel(source as ElevationSource));
            }
        }

        protected override void AddRealTimeObservation(DataSource<ElevationObservation> dataSource)
        {
            if (dataSource != null)
            {

                // The new source gets a fresh Guid and the provider's pitch/roll data provider; it
                // is only attached to the provider when Save runs.
                var observationStrategy = new RealTimeObservationStrategy<ElevationObservation>(dataSource);

                var observationSource = new ElevationSource(
                    Guid.NewGuid(),
                    observationStrategy,
                    ObservationProvider.BodyStateObservationProvider.PitchRollDataProvider);

                ObservationSources.Add(new EditElevationSourceViewModel(observationSource));
                SequencingService.Resequence(ObservationSources);
            }
            // The base call runs even when dataSource is null and nothing was added.
            base.AddRealTimeObservation(dataSource);
        }
        protected override bool CanAddRealTimeObservation(DataSource<ElevationObservation> dataSource)
        {
            return true;
        }

        protected override void AddSimulatedObservation(Type type)
        {
            if (type == typeof(FixedElevation))
            {
                var observationStrategy = new SimulatedObservationStrategy<ElevationObservation, FixedElevation>(new FixedElevation());

                var observationSource = new ElevationSource(
                    Guid.NewGuid(),
                    observationStrategy,
                    ObservationProvider.BodyStateObservationProvider.PitchRollDataProvider);

                ObservationSources.Add(new EditElevationSourceViewModel(observationSource));
            }
            // Runs even when the type is not FixedElevation and nothing was added.
            SequencingService.Resequence(ObservationSources);
        }

        protected override bool CanAddSimulatedObservation(Type type)
        {
            return true;
        }

        protected override void RemoveObservation()
        {
            var selectedSource = selectedItem;

            if (selectedSource != null && ObservationSources.Contains(selectedSource))
            {
                int index = ObservationSources.IndexOf(selectedSource);

                ObservationSources.RemoveAt(index);

                // Selects the item that moved into the removed slot, or the new last item if the
                // last one was removed; e.g. removing index 2 of 3 leaves Count 2, so index
                // becomes 1. An emptied list gives -1 and no new selection is set.
                index = ObservationSources.Count == 0 ? -1 : (index == ObservationSources.Count ? index - 1 : index);

                if (index != -1)
                {
                    SelectedItem = ObservationSources[index];
                }
            }

            SequencingService.Resequence(ObservationSources);
        }
        protected override bool CanRemoveObservation
        {
            get { return selectedItem != null; }
        }

        protected override void MoveUp()
        {
            if (SelectedItem != null)
            {
                var index = ObservationSources.IndexOf(SelectedItem);

                if (index > 0)
                {
                    // Move keeps the same view model instance, so the selection follows the moved
                    // item; Resequence then renumbers the list.
                    ObservationSources.Move(index, index - 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }
        protected override bool CanMoveUp
        {
            get { return SelectedItem != null && (ObservationSources.IndexOf(SelectedItem) != 0); }
        }

        protected override void MoveDown()
        {
            if (SelectedItem != null)
            {
                var index = ObservationSources.IndexOf(SelectedItem);

                // Rejects the last item and -1, the result for an item that is no longer in the
                // list.
                if (index >= 0 && index < ObservationSources.Count - 1)
                {
                    ObservationSources.Move(index, index + 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }
        protected override bool CanMoveDown
        {
            get { return SelectedItem != null && (ObservationSources.IndexOf(SelectedItem) != ObservationSources.Count - 1); }
        }

        public override void Save()
        {
            if (calc != null)
            {
                calc.VerticalSpeedFilterPeriod = VerticalSpeedFilterPeriod;
            }

            // Set when sources were removed, added or reordered; it decides whether
            // NotifySourcesChanged runs.
            bool anyChanged = false;

            // Per-source edits are saved before membership is compared, so any newly attached
            // source is loaded with its saved settings.
            foreach (var source in ObservationSources)
            {
                if (source.CanSave)
                {
                    source.Save();
                }
            }

            var newElevationSources = new List<ObservationSource<ElevationObservation>>();

            foreach (var source in ObservationSources)
            {
                newElevationSources.Add(source.ObservationSource);
            }

            // Sources the provider has but the working list lacks are detached, then Unload and
            // OnUnloaded run on them in that order.
            var removedSources = ObservationProvider.SourceItems.Except(newElevationSources).ToArray();

            if (removedSources.Any())
            {
                anyChanged = true;

                foreach (var removedSource in removedSources)
                {
                    ObservationProvider.RemoveObservationSource(removedSource);
                    removedSource.Unload();
                    removedSource.OnUnloaded();
                }
            }

            // Sources that exist only in the working list are attached to the provider, then Load
            // and OnLoaded run on them.
            var addedSources = newElevationSources.Except(ObservationProvider.SourceItems).ToArray();

            if (addedSources.Any())
            {
                anyChanged = true;

                foreach (var addedSource in addedSources)
                {
                    ObservationProvider.AddObservationSource(addedSource);
                    addedSource.Load();
                    addedSource.OnLoaded();
                }
            }

            var deltaSequence = false;

            // After the add and remove steps both lists hold the same sources, so comparing Ids
            // position by position detects a reorder; e.g. working [B, A] against provider [A, B]
            // differs at index 0.
            for (int i = 0; i < newElevationSources.Count; i++)
            {
                if (newElevationSources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    deltaSequence = true;
                    break;
                }
            }

            if (deltaSequence)
            {
                anyChanged = true;
                ObservationProvider.SortSources();
            }

            // Runs on every Save; the change notification below runs only when membership or order
            // changed.
            ObservationProvider.UpdateBestSource();

            if (anyChanged)
            {
                ObservationProvider.NotifySourcesChanged();
            }
        }

        public override bool CanSave
        {
            get
            {
                if (calc != null)
                {
                    if (VerticalSpeedFilterPeriod != calc.VerticalSpeedFilterPeriod)
                    {
                        return true;
                    }
                }

                // A count mismatch means a source was added or removed locally.
                if (ObservationSources.Count != ObservationProvider.SourceItems.Count)
                {
                    return true;
                }

                foreach (var source in ObservationSources)
                {
                    if (source.CanSave)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Local removals are added back, local additions are dropped, and the list is re-sorted by
        /// SequenceNumber if its order differs from the provider's.
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            if (calc != null)
            {
                VerticalSpeedFilterPeriod = calc.VerticalSpeedFilterPeriod;
            }

            foreach (var source in ObservationSources)
            {
                // Only sources with pending edits are reverted, which restores their values before
                // the sort below reads SequenceNumber.
                if (source.CanSave)
                {
                    source.Revert();
                }
            }

            var newObservationSources = new List<ObservationSource<ElevationObservation>>();

            foreach (var source in ObservationSources)
            {
                newObservationSources.Add(source.ObservationSource);
            }

            var removedSources = ObservationProvider.SourceItems.Except(newObservationSources).ToArray();

            if (removedSources.Any())
            {
                foreach (var removedSource in removedSources)
                {
                    // Restored sources are appended at the end; the sequence sort below moves them
                    // back into place.
                    ObservationSources.Add(new EditElevationSourceViewModel(removedSource as ElevationSource));
                }
            }

            var addedSources = newObservationSources.Except(ObservationProvider.SourceItems).ToArray();

            if (addedSources.Any())
            {
                foreach (var addedSource in addedSources)
                {
                    // Finds the local view model by reference to the added source and drops it.
                    var editingSource = ObservationSources.FirstOrDefault(s => s.ElevationSource == addedSource);

                    if (editingSource != null)
                    {
                        ObservationSources.Remove(editingSource);
                    }
                }
            }


            var deltaSequence = false;

            // Rebuilt from the corrected list, so its members now match SourceItems and indexing
            // both by i stays in range.
            newObservationSources.Clear();

            foreach (var sourceViewModel in ObservationSources)
            {
                newObservationSources.Add(sourceViewModel.ObservationSource);
            }

            for (int i = 0; i < newObservationSources.Count; i++)
            {
                if (newObservationSources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    deltaSequence = true;
                    break;
                }
            }

            if (deltaSequence)
            {
                // Sorts a copy, then refills the same collection instance so bindings to
                // ObservationSources keep working.
                var sources = ObservationSources.OrderBy(s => s.SequenceNumber).ToList();
                ObservationSources.Clear();

                foreach (var source in sources)
                {
                    ObservationSources.Add(source);
                }
            }
        }

        RelayCommand resetSpeedFiltersCommand;

        /// <summary>
        /// Created on first read; it can execute only when calc is present.
        /// </summary>
        public ICommand ResetSpeedFiltersCommand
        {
            get
            {
                if (resetSpeedFiltersCommand == null)
                {
                    resetSpeedFiltersCommand = new RelayCommand(
                        param =>
                        {
                            ResetSpeedFilters();
                        },
                        param =>
                        {
                            return CanResetSpeedFilters();
                        });
                }
                return resetSpeedFiltersCommand;
            }
        }

        void ResetSpeedFilters()
        {
            // Resets the filter on calc at once; unlike the period, this is not deferred to Save.
            calc?.ResetVerticalSpeedFilter();
        }

        public bool CanResetSpeedFilters()
        {
            return calc != null;
        }
    }
}
