/*
 * Edits the ordered list of pitch/roll sources that belong to one observation provider.
 * OnObservationProviderChanged builds one EditPitchRollSourceViewModel per provider source. The
 * add, remove and move commands change only this working list and renumber it through
 * SequencingService. The picker tree from AvailableSources gains a fixed simulated entry under
 * "Other". Save first saves each changed source editor, then diffs the working list against the
 * provider's SourceItems to remove and unload dropped sources, add and load new ones, re-sort when
 * the order differs, pick the best source and raise a change notice. Revert runs the same diff the
 * other way to rebuild the working list from the provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using System.Windows.Threading;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.Common.Collections;
using ViewModelBase = ElleVo.Common.ViewModel.ViewModelBase;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Helpers;

namespace ElleVo.Calculations.ViewModels
{
    public class EditPitchRollProviderViewModel : EditObservationProviderViewModel<PitchRollObservation>
    {

        /// <summary>
        /// The "Fixed" leaf carries typeof(FixedPitchRoll) as its command parameter, the type that
        /// AddSimulatedObservation below matches; the "Other" node itself only groups it.
        /// </summary>
        public EditPitchRollProviderViewModel(ObservationProvider<PitchRollObservation> observationProvider) : base(observationProvider)
        {
            otherSources = new ObservationSource
            {
                Name = "Other",
                Children = new ObservationSource[] {
                        new ObservationSource {Name = "Fixed", Command = AddSimulatedObservationCommand, CommandParameter = typeof(FixedPitchRoll), IsSelectable = true },
                    }
            };
        }

        /// <summary>
        /// The working list that the view edits; OnObservationProviderChanged replaces it, and the
        /// provider sees its contents only on Save.
        /// </summary>
        public ObservableCollection<EditPitchRollSourceViewModel> ObservationSources { get; protected set; }

        private EditPitchRollSourceViewModel selectedItem;

        public EditPitchRollSourceViewModel SelectedItem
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
        /// A data source counts as used when any editor in the working list wraps a real-time
        /// strategy whose DataSource equals it by ==; simulated sources never match.
        /// </summary>
        protected override bool InUse(DataSource dataSource)
        {
            foreach (EditPitchRollSourceViewModel observationSourceViewModel in ObservationSources)
            {
                RealTimeObservationStrategy<PitchRollObservation> realTimeObservationStrategy = observationSourceViewModel.PitchRollSource.ObservationStrategy as RealTimeObservationStrategy<PitchRollObservation>;
                if (realTimeObservationStrategy != null && realTimeObservationStrategy.DataSource == dataSource)
                {
                    return true;
                }
            }
            return false;
        }

        private ObservationSource otherSources;

        public override IEnumerable<ObservationSource> AvailableSources
        {
            get { 
                // A new list is built on every read, with the "Other" group appended after the
                // sources from the base class.
                List<ObservationSource> simSources = GetAvailableObservationSourceList(typeof(PitchRollObservation));
                simSources.Add(otherSources);
                return simSources;
            }
        }

        /// <summary>
        /// Both correction columns are shown, one headed for pitch and one for roll, which map to
        /// CMinusO and CMinusO1 on each source editor.
        /// </summary>
        public override Visibility HasCMinusO
        {
            get { return Visibility.Visible; }
        }

        public override string CMinusOHeader
        {
            get { return LocalizedResources.Strings.PitchC_O; }
        }

        public override Visibility HasCMinusO1
        {
            get { return Visibility.Visible; }
        }

        public override string CMinusOHeader1
        {
            get { return LocalizedResources.Strings.RollC_O; }
        }

        /// <summary>
        /// Each provider item is cast to PitchRollSource; an item of another type gives a null, and
        /// the editor's base constructor throws on it.
        /// </summary>
        protected override void OnObservationProviderChanged()
        {
            ObservationSources = new ObservableCollection<EditPitchRollSourceViewModel>();
            foreach (Models.IObservationSource<PitchRollObservation> observationSource in ObservationProvider.SourceItems)
            {
                ObservationSources.Add(new EditPitchRollSourceViewModel(observationSource as PitchRollSource));
            }
        }

        /// <summary>
        /// The new source gets a fresh Guid, so it is unknown to the provider until Save adds it.
        /// The base call runs even when dataSource is null.
        /// </summary>
        protected override void AddRealTimeObservation(DataSource<PitchRollObservation> dataSource)
        {
            if (dataSource != null)
            {
                RealTimeObservationStrategy<PitchRollObservation> strategy = new RealTimeObservationStrategy<PitchRollObservation>(dataSource);
                PitchRollSource newPitchRollObservationSource = new PitchRollSource(Guid.NewGuid(), strategy);
                ObservationSources.Add(new EditPitchRollSourceViewModel(newPitchRollObservationSource));
                SequencingService.Resequence(ObservationSources);
            }
            base.AddRealTimeObservation(dataSource);
        }

        /// <summary>
        /// Always allowed, so the same data source can be added more than once.
        /// </summary>
        protected override bool CanAddRealTimeObservation(DataSource<PitchRollObservation> dataSource)
        {
            return true;
        }

        /// <summary>
        /// Only FixedPitchRoll is handled; any other type adds nothing, though the list is still
        /// renumbered.
        /// </summary>
        protected override void AddSimulatedObservation(Type type)
        {
            if (type == typeof(FixedPitchRoll))
            {
                SimulatedObservationStrategy<PitchRollObservation, FixedPitchRoll> strategy = new SimulatedObservationStrategy<PitchRollObservation, FixedPitchRoll>(new FixedPitchRoll());
                PitchRollSource newPitchRollObservationSource = new PitchRollSource(Guid.NewGuid(), strategy);
                ObservationSources.Add(new EditPitchRollSourceViewModel(newPitchRollObservationSource));
            }
            SequencingService.Resequence(ObservationSources);
        }

        protected override bool CanAddSimulatedObservation(Type type)
        {
            return true;
        }

        protected override void RemoveObservation()
        {
            // Works on a local copy of the selection, because setting SelectedItem further down
            // changes the field.
            EditPitchRollSourceViewModel selectedItem = this.selectedItem;
            if (selectedItem != null && ObservationSources.Contains(selectedItem))
            {
                int selectedIndex = ObservationSources.IndexOf(selectedItem);

                ObservationSources.RemoveAt(selectedIndex);

                // Selects the entry that moved into the removed slot, or the new last one.
                // Example: removing index 2 of 3 gives Count 2, so the clamp gives 1. Removing the
                // only entry gives -1, and the selection is cleared.
                selectedIndex = MathHelpers.Clamp(selectedIndex, -1, ObservationSources.Count-1);
                if (selectedIndex != -1)
                {
                    SelectedItem = ObservationSources[selectedIndex];
                }
                else
                {
                    SelectedItem = null;
                }
            }
            // Renumbers even when nothing was removed, keeping sequence numbers in step with list
            // positions.
            SequencingService.Resequence(ObservationSources);
        }

        protected override bool CanRemoveObservation
        {
            get
            {
                return selectedItem != null;
            }
        }

        protected override void MoveUp()
        {
            if (SelectedItem != null)
            {
                int index = ObservationSources.IndexOf(SelectedItem);
                // The index > 0 check skips both the first entry and an item not found in the list
                // (-1).
                if (index > 0)
                {
                    ObservationSources.Move(index, index-1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveUp
        {
            // Disabled only for the first entry; an item not found in the list (-1) still enables
            // it, and MoveUp then does nothing.
            get { return SelectedItem != null && ObservationSources.IndexOf(SelectedItem) != 0; }
        }

        protected override void MoveDown()
        {
            if (SelectedItem != null)
            {
                int index = ObservationSources.IndexOf(SelectedItem);
                // Guards against -1 and against the last index; for example, with 3 entries only
                // indexes 0 and 1 can move down.
                if (index >= 0 && index < ObservationSources.Count-1)
                {
                    ObservationSources.Move(index, index + 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveDown
        {
            // Disabled only for the last entry; MoveDown's own guard covers the other cases.
            get { return SelectedItem != null && ObservationSources.IndexOf(SelectedItem) != ObservationSources.Count-1; }
        }

        /// <summary>
        /// Source editors are saved first, so each source's PriorityIndex already holds the
        /// editor's SequenceNumber when the provider is re-sorted below.
        /// </summary>
        public override void Save()
        {
            foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
            {
                if (observationSource.CanSave)
                {
                    observationSource.Save();
                }
            }

            bool dirty = false;

            List<ObservationSource<PitchRollObservation>> sources = new List<ObservationSource<PitchRollObservation>>();
            foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
            {
                sources.Add(observationSource.ObservationSource);
            }

            // A set difference: provider sources with no editor left in the working list.
            Models.IObservationSource<PitchRollObservation>[] removedSources = ObservationProvider.SourceItems.Except(sources).ToArray();
            if (removedSources.Any())
            {
                dirty = true;
                foreach (Models.IObservationSource<PitchRollObservation> removedSource in removedSources)
                {
                    // Each dropped source is detached from the provider first, then unloaded and
                    // told it was unloaded.
                    ObservationProvider.RemoveObservationSource(removedSource);
                    removedSource.Unload();
                    removedSource.OnUnloaded();
                }
            }

            // Sources present only in the working list, such as those added with a fresh Guid, are
            // attached and then loaded.
            Models.IObservationSource<PitchRollObservation>[] addedSources = sources.Except(ObservationProvider.SourceItems).ToArray();
            if (addedSources.Any())
            {
                dirty = true;
                foreach (Models.IObservationSource<PitchRollObservation> addedSource in addedSources)
                {
                    ObservationProvider.AddObservationSource(addedSource);
                    addedSource.Load();
                    addedSource.OnLoaded();
                }
            }

            bool dirtyOrder = false;
            // Compares Ids position by position. For example, a working list [B, A] against
            // provider items [A, B] differs at index 0, which marks the order dirty.
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    dirtyOrder = true;
                    break;
                }
            }

            if (dirtyOrder)
            {
                dirty = true;
                ObservationProvider.SortSources();
            }

            // Runs on every Save, even when the set and order of sources are unchanged, since
            // edits such as IsUsed can affect the choice.
            ObservationProvider.UpdateBestSource();

            if (dirty)
            {
                // Listeners hear about the source list only when sources were added, removed or
                // re-sorted.
                ObservationProvider.NotifySourcesChanged();
            }
        }

        public override bool CanSave
        {
            get
            {
                // A count mismatch means sources were added or removed in the working list;
                // otherwise the result depends on whether any single editor has pending edits.
                if (ObservationSources.Count != ObservationProvider.SourceItems.Count)
                {
                    return true;
                }
                foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
                {
                    if (observationSource.CanSave)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override void Revert()
        {
            base.Revert();


            // Resets the field edits in each editor first, so every SequenceNumber is back to the
            // source's PriorityIndex before the order check below.
            foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
            {
                if (observationSource.CanSave)
                {
                    observationSource.Revert();
                }
            }

            List<ObservationSource<PitchRollObservation>> sources = new List<ObservationSource<PitchRollObservation>>();
            foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
            {
                sources.Add(observationSource.ObservationSource);
            }

            Models.IObservationSource<PitchRollObservation>[] removedSources = ObservationProvider.SourceItems.Except(sources).ToArray();
            if (removedSources.Any())
            {
                foreach (Models.IObservationSource<PitchRollObservation> removedSource in removedSources)
                {
                    // Sources removed from the working list come back as fresh editors, appended
                    // at the end until the sort below.
                    ObservationSources.Add(new EditPitchRollSourceViewModel(removedSource as PitchRollSource));
                }
            }

            Models.IObservationSource<PitchRollObservation>[] addedSources = sources.Except(ObservationProvider.SourceItems).ToArray();
            if (addedSources.Any())
            {
                foreach (Models.IObservationSource<PitchRollObservation> addedSource in addedSources)
                {
                    // Editors for sources never saved to the provider are found by reference and
                    // dropped.
                    EditPitchRollSourceViewModel addedSourceItem = ObservationSources.FirstOrDefault(s => s.PitchRollSource == addedSource);
                    if (addedSourceItem != null)
                    {
                        ObservationSources.Remove(addedSourceItem);
                    }
                }
            }

            bool dirtyOrder = false;

            // Rebuilt because the working list changed above; the order check must see its current
            // contents.
            sources.Clear();
            foreach (EditPitchRollSourceViewModel observationSource in ObservationSources)
            {
                sources.Add(observationSource.ObservationSource);
            }

            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    dirtyOrder = true;
                    break;
                }
            }

            if (dirtyOrder)
            {
                // The entries are sorted by the SequenceNumber values that were just restored,
                // then re-added to the same collection so existing bindings keep working.
                List<EditPitchRollSourceViewModel> sortedSources = ObservationSources.OrderBy(s => s.SequenceNumber).ToList();

                ObservationSources.Clear();

                foreach (EditPitchRollSourceViewModel source in sortedSources)
                {
                    ObservationSources.Add(source);
                }
            }
        }
    }
}
