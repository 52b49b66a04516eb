using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;

using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Services;
using ElleVo.Common.Interfaces;


namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// View model that provides access to the available horizontal velocity sources and their configuration
    /// </summary>
    public class EditVelocityHorizontalProviderViewModel : EditObservationProviderViewModel<VelocityHorizontalObservation>
    {
        /// <summary>
        /// Null when the calculation has no speed filter; every filter read and write below checks
        /// this, except ResetSpeedFilters, which relies on its CanExecute guard.
        /// </summary>
        private readonly IHaveHorizontalSpeedFilter calc;
        private int horizontalSpeedFilterPeriod;

        private EditVelocityHorizontalSourceViewModel selectedItem;
        private ObservationSource otherSources;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditVelocityHorizontalProviderViewModel"/> class.
        /// </summary>
        /// <param name="observationProvider">The observation provider</param>
        /// <param name="calc">The calculation</param>
        public EditVelocityHorizontalProviderViewModel(ObservationProvider<VelocityHorizontalObservation> observationProvider, IHaveHorizontalSpeedFilter calc)
            : base(observationProvider)
        {
            this.calc = calc;
            // With no calculation the period starts at 0, and Save never writes it anywhere.
            this.HorizontalSpeedFilterPeriod = calc != null ? calc.HorizontalSpeedFilterPeriod : 0;

            // Shown only when no other sources are found, so a fixed source can still be added.
            otherSources = new ObservationSource() { Name = "Other" };
            otherSources.Children = new ObservationSource[]
                {
                    new ObservationSource() { Name = "Fixed", Command = this.AddSimulatedObservationCommand, CommandParameter = typeof(FixedVelocityHorizontal), IsSelectable = true },
                };
        }

        /// <summary>
        /// Gets a value that determines if the filter is shown
        /// </summary>
        public bool ShowFilterOptions
        {
            // The filter settings are only shown when a calculation that owns a speed filter was
            // supplied.
            get { return this.calc != null; }
        }

        /// <summary>
        /// Gets or sets the horizontal speed filter setting
        /// </summary>
        public int HorizontalSpeedFilterPeriod
        {
            get { return this.horizontalSpeedFilterPeriod; }
            set
            {
                // Stored without range checking; the value reaches the calculation only on Save,
                // and any assignment raises change notification even when the value is unchanged.
                this.horizontalSpeedFilterPeriod = value;
                this.RaisePropertyChanged("HorizontalSpeedFilterPeriod");
            }
        }

        /// <summary>
        /// Gets the collection of observation sources
        /// </summary>
        public ObservableCollection<EditVelocityHorizontalSourceViewModel> ObservationSources { get; protected set; }

        /// <summary>
        /// Gets or sets the selected horizontal velocity 
        /// </summary>
        public EditVelocityHorizontalSourceViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // Reference comparison, so setting the same item again raises no notification.
                if (value != selectedItem)
                {
                    this.selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Check if a data source is being used in an observation source
        /// </summary>
        /// <param name="dataSource">The data source</param>
        /// <returns>True if the data source is being used</returns>
        protected override bool InUse(DataSource dataSource)
        {
            foreach (var item in this.ObservationSources)
            {
                // Only real-time sources have a data source; fixed or other strategies fail the
                // cast and are never counted as using one.
                var stategy = item.VelocityHorizontalSource.ObservationStrategy as RealTimeObservationStrategy<VelocityHorizontalObservation>;
                if (stategy != null && stategy.DataSource == dataSource)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the available observation sources
        /// </summary>
        public override IEnumerable<ObservationSource> AvailableSources
        {
            get
            {
                var sources = this.GetAvailableObservationSourceList(typeof(VelocityHorizontalObservation));
                // The "N/A" entry and the fixed option are added only when nothing was found; if
                // any source exists, the fixed option is not offered from this list.
                if (sources.Count == 0)
                {
                    sources.Add(new ObservationSource() { Name = "N/A", IsSelectable = false });
                    sources.Add(this.otherSources);
                }

                return sources;
            }
        }

        /// <summary>
        /// Gets a value indicating whether sensor offset information is shown
        /// </summary>
        public override Visibility HasSensorOffset
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Setup the observation sources based on the observation provider
        /// </summary>
        protected override void OnObservationProviderChanged()
        {
            // The collection is replaced, not cleared, so views bound to the old instance keep
            // showing it until ObservationSources is read again.
            ObservationSources = new ObservableCollection<EditVelocityHorizontalSourceViewModel>();

            foreach (var item in ObservationProvider.SourceItems)
            {
                // A source that is not a VelocityHorizontalSource is still wrapped, but its
                // VelocityHorizontalSource property will be null.
                ObservationSources.Add(new EditVelocityHorizontalSourceViewModel(item as VelocityHorizontalSource));
            }
        }

        /// <summary>
        /// Add a real time observation source
        /// </summary>
        /// <param name="dataSource">The data source</param>
        protected override void AddRealTimeObservation(DataSource<VelocityHorizontalObservation> dataSource)
        {
            if (dataSource != null)
            {
                var observationStrategy = new RealTimeObservationStrategy<VelocityHorizontalObservation>(dataSource);
                var observationSource = new VelocityHorizontalSource(Guid.NewGuid(), observationStrategy, this.ObservationProvider.BodyStateObservationProvider.HeadingDataProvider);
                // The new source is loaded at once so it can be edited; it joins the provider only
                // on Save, and Revert drops it without unloading it.
                observationSource.Load();
                observationSource.OnLoaded();

                this.ObservationSources.Add(new EditVelocityHorizontalSourceViewModel(observationSource));
                // Resequencing after each add, remove or move keeps sequence numbers matching list
                // order; Revert's reorder by SequenceNumber depends on this.
                SequencingService.Resequence(this.ObservationSources);
            }

            // The base call runs even when the data source is null.
            base.AddRealTimeObservation(dataSource);
        }

        /// <summary>
        /// Determines if the RTO data link is reporting horizontal velocity observations
        /// </summary>
        /// <param name="dataSource">The real time observation source</param>
        /// <returns>True if the data source provides horizontal velocity observations</returns>
        protected override bool CanAddRealTimeObservation(DataSource<VelocityHorizontalObservation> dataSource)
        {
            return true;
        }

        /// <summary>
        /// Add a simulated observation source
        /// </summary>
        /// <param name="type">The type of source</param>
        protected override void AddSimulatedObservation(Type type)
        {
            // Only resequences; no source of the requested type is created here.
            SequencingService.Resequence(this.ObservationSources);
        }

        /// <summary>
        /// Determines if horizontal velocity sources can be added
        /// </summary>
        /// <param name="type">The type of source to add</param>
        /// <returns>True if horizontal velocity sources can be added</returns>
        protected override bool CanAddSimulatedObservation(Type type)
        {
            return true;
        }

        /// <summary>
        /// Remove the horizontal velocity source 
        /// </summary>
        protected override void RemoveObservation()
        {
            var velocityHorizontalSourceViewModel = this.selectedItem;
            if (velocityHorizontalSourceViewModel != null && this.ObservationSources.Contains(velocityHorizontalSourceViewModel))
            {
                int index = this.ObservationSources.IndexOf(velocityHorizontalSourceViewModel);

                this.ObservationSources.RemoveAt(index);

                // Selection moves to the item that took the removed one's place, or to the new
                // last item when the last was removed. Example: remove index 2 of 3, the count
                // becomes 2, so the index clamps to 1; an empty list gives -1 and nothing is
                // selected.
                index = MathHelpers.Clamp(index, -1, this.ObservationSources.Count - 1);
                if (index != -1)
                {
                    SelectedItem = this.ObservationSources[index];
                }
                else
                {
                    // When the list becomes empty the selection is cleared, so
                    // CanRemoveObservation becomes false.
                    SelectedItem = null;
                }
            }

            SequencingService.Resequence(this.ObservationSources);
        }

        /// <summary>
        /// Determine if the horizontal velocity indicator can be removed
        /// </summary>
        protected override bool CanRemoveObservation
        {
            get { return selectedItem != null; }
        }
        
        /// <summary>
        /// Move the selected velocity up in the list
        /// </summary>
        protected override void MoveUp()
        {
            if (this.SelectedItem != null)
            {
                var index = this.ObservationSources.IndexOf(this.SelectedItem);
                if (index > 0)
                {
                    this.ObservationSources.Move(index, index - 1);

                    SequencingService.Resequence(this.ObservationSources);
                }
            }
        }

        /// <summary>
        /// Determine if the selected velocity can be moved up in the list
        /// </summary>
        protected override bool CanMoveUp
        {
            // A selected item that is not in the list gives -1 and counts as movable; MoveUp then
            // does nothing because index > 0 fails.
            get { return this.SelectedItem != null && this.ObservationSources.IndexOf(this.SelectedItem) != 0; }
        }
        
        /// <summary>
        /// Move the selected item down in the list
        /// </summary>
        protected override void MoveDown()
        {
            if (this.SelectedItem != null)
            {
                var index = this.ObservationSources.IndexOf(this.SelectedItem);
                if (index >= 0 && index < this.ObservationSources.Count - 1)
                {
                    this.ObservationSources.Move(index, index + 1);

                    SequencingService.Resequence(this.ObservationSources);
                }
            }
        }

        /// <summary>
        /// Determine if the selected velocity can be moved down in the list
        /// </summary>
        protected override bool CanMoveDown
        {
            get { return this.SelectedItem != null && !(this.ObservationSources.IndexOf(this.SelectedItem) == this.ObservationSources.Count - 1); }
        }

        /// <summary>
        /// Save changes made to sources
        /// </summary>
        public override void Save()
        {
            if (this.calc != null)
            {
                // The filter period is written straight to the calculation before sources are
                // changed, whether or not any source changes.
                this.calc.HorizontalSpeedFilterPeriod = HorizontalSpeedFilterPeriod;
            }

            // first save any changes to the existing sources
            foreach (var item in this.ObservationSources)
            {
                if (item.CanSave)
                {
                    item.Save();
                }
            }

            var somethingChanged = false;

            // add and remove sources as required
            var updatedObservationSources = new List<ObservationSource<VelocityHorizontalObservation>>();
            foreach (var item in this.ObservationSources)
            {
                updatedObservationSources.Add(item.ObservationSource);
            }

            // remove existing sources that are no longer required
            var toBeRemoved = this.ObservationProvider.SourceItems.Except(updatedObservationSources).ToArray();
            if (toBeRemoved.Any())
            {
                somethingChanged = true;

                foreach (var item in toBeRemoved)
                {
                    this.ObservationProvider.RemoveObservationSource(item);
                    // Removed from the provider before unloading, so the provider never holds an
                    // unloaded source.
                    item.Unload();
                    item.OnUnloaded();
                }
            }

            // add new sources
            var toBeAdded = updatedObservationSources.Except(this.ObservationProvider.SourceItems).ToArray();
            if (toBeAdded.Any())
            {
                somethingChanged = true;

                foreach (var item in toBeAdded)
                {
                    // Added to the provider before loading. New sources made by
                    // AddRealTimeObservation were already loaded once, so Load and OnLoaded run on
                    // them a second time.
                    this.ObservationProvider.AddObservationSource(item);
                    item.Load();
                    item.OnLoaded();
                }
            }

            // resort the list based on any sequence changes
            bool resort = false;
            // After the adds and removes both lists hold the same sources, so equal counts are
            // assumed. Any Id mismatch at one position means the order differs; the provider
            // reorders itself with SortSources, relying on the sequence numbers set by Resequence.
            for (int i = 0; i < updatedObservationSources.Count; i++)
            {
                if (updatedObservationSources[i].Id != this.ObservationProvider.SourceItems[i].Id)
                {
                    resort = true;
                    break;
                }
            }
            
            if (resort == true)
            {
                somethingChanged = true;
                this.ObservationProvider.SortSources();
            }

            // make sure the best source is set
            this.ObservationProvider.UpdateBestSource();

            // notify if anything changed
            if (somethingChanged)
            {
                // Listeners are notified once, after all adds, removes and the sort are finished.
                this.ObservationProvider.NotifySourcesChanged();
            }
        }

        /// <summary>
        /// Revert any changes
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            if (this.calc != null)
            {
                this.HorizontalSpeedFilterPeriod = this.calc.HorizontalSpeedFilterPeriod;
            }

            // revert existing sources
            foreach (var item in this.ObservationSources)
            {
                if (item.CanSave)
                {
                    item.Revert();
                }
            }

            // get existing sources
            var existingSources = new List<ObservationSource<VelocityHorizontalObservation>>();
            foreach (var item in this.ObservationSources)
            {
                existingSources.Add(item.ObservationSource);
            }

            // find any sources that need to be added
            var toBeAdded = this.ObservationProvider.SourceItems.Except(existingSources).ToArray();
            if (toBeAdded.Any())
            {
                foreach (var item in toBeAdded)
                {
                    ObservationSources.Add(new EditVelocityHorizontalSourceViewModel(item as VelocityHorizontalSource));
                }
            }

            // find and then remove any old sources
            var toBeRemoved = existingSources.Except(this.ObservationProvider.SourceItems).ToArray();
            if (toBeRemoved.Any())
            {
                foreach (var observation in toBeRemoved)
                {
                    // Matching is by reference to the wrapped source. A source that is not a
                    // VelocityHorizontalSource wraps to null, is never matched, and stays in the
                    // list.
                    var item = this.ObservationSources.FirstOrDefault(s => s.VelocityHorizontalSource == observation);

                    if (item != null)
                    {
                        this.ObservationSources.Remove(item);
                    }
                }
            }

            // resort the source list
            bool resort = false;
            existingSources.Clear();
            foreach (var item in this.ObservationSources)
            {
                existingSources.Add(item.ObservationSource);
            }

            // Indexing the provider list assumes it now holds the same number of items as the
            // edited list.
            for (int i = 0; i < existingSources.Count; i++)
            {
                if (existingSources[i].Id != this.ObservationProvider.SourceItems[i].Id)
                {
                    resort = true;
                    break;
                }
            }

            if (resort == true)
            {
                // Reordering by SequenceNumber restores the saved order only if reverting each
                // source also restored its sequence number. The list is rebuilt with Clear and Add
                // because ObservableCollection has no in-place sort.
                var sources = this.ObservationSources.OrderBy(s => s.SequenceNumber).ToList();
                this.ObservationSources.Clear();
                foreach (var item in sources)
                {
                    this.ObservationSources.Add(item);
                }
            }
        }

        /// <summary>
        /// Determine if the changes can be saved
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (this.calc != null && this.HorizontalSpeedFilterPeriod != this.calc.HorizontalSpeedFilterPeriod)
                {
                    return true;
                }

                // Reordering alone does not change the count or, on this check, mark anything as
                // changed. A change is only detected when a source has also been added, removed or
                // edited.
                if (this.ObservationSources.Count != this.ObservationProvider.SourceItems.Count)
                {
                    return true;
                }

                foreach (var item in this.ObservationSources)
                {
                    if (item.CanSave)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the command to reset the sensor speed filters
        /// </summary>
        public ICommand ResetSpeedFiltersCommand
        {
            get
            {
                if (resetSpeedFiltersCommand == null)
                {
                    this.resetSpeedFiltersCommand = new RelayCommand(
                            param => this.ResetSpeedFilters(),
                            param => this.CanResetSpeedFilters()
                        );
                }

                return this.resetSpeedFiltersCommand;
            }
        }
        private RelayCommand resetSpeedFiltersCommand;

        /// <summary>
        /// Reset the speed filters
        /// </summary>
        private void ResetSpeedFilters()
        {
            // No null check here; it relies on CanResetSpeedFilters having blocked the command
            // when there is no calculation. The reset goes straight to the calculation and is not
            // undone by Revert.
            this.calc.ResetHorizontalSpeedFilter();
        }

        /// <summary>
        /// Determines if the sensor speed filters can be reset
        /// </summary>
        /// <returns>True if a calculation with a speed filter is available</returns>
        public bool CanResetSpeedFilters()
        {
            return this.calc != null;
        }
    }
}
