/*
 * Edits the ordered list of Geographic2D observation sources that belong to one observation
 * provider. The list is held in ObservationSources as child source view models built from the
 * provider's SourceItems. The add, remove and move commands change only this list and renumber it
 * through SequencingService. Save first saves the changed children. It then brings the provider
 * into line with the list by removing sources, adding sources and re-sorting them if the order
 * differs, and finally picks the best source. Revert works the other way, restoring the children
 * and rebuilding the list to match the provider.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Services;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ElleVo.Calculations.ViewModels
{
    public class EditGeographic2DProviderViewModel : EditObservationProviderViewModel<Geographic2DObservation>
    {
        public EditGeographic2DProviderViewModel(ObservationProvider<Geographic2DObservation> observationProvider)
            : base(observationProvider)
        { }

        /// <summary>
        /// Edited copy of the provider's sources; the provider itself changes only in Save.
        /// </summary>
        public ObservableCollection<EditGeographic2DSourceViewModel> ObservationSources { get; protected set; }

        private EditGeographic2DSourceViewModel selectedItem;
        public EditGeographic2DSourceViewModel SelectedItem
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
        /// A data source counts as in use when any listed source observes it through a real-time
        /// strategy bound to that exact data source.
        /// </summary>
        protected override bool InUse(DataSource dataSource)
        {
            foreach (var s in ObservationSources)
            {
                if (s.Geographic2DSource.ObservationStrategy is RealTimeObservationStrategy<Geographic2DObservation> rtos && rtos.DataSource == dataSource)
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
                List<ObservationSource> list = GetAvailableObservationSourceList(typeof(Geographic2DObservation));
                foreach (var obsSource in list)
                {
                    // Data sources that publish in a CRS other than the working geographic 2D CRS
                    // stay listed but cannot be picked.
                    foreach (var item in obsSource.AllItemsInHierarchy)
                    {
                        if (item.CommandParameter is Geographic2DDataSource ds)
                        {
                            if (ds.PublishGeog2DCrsCode != Geodesy.Instance.Working.Geog2DCrsCode)
                                item.IsSelectable = false;
                        }
                    }
                }

                // An empty result is replaced by a single unselectable "N/A" entry, so callers
                // always get at least one item.
                if (list.Count == 0)
                {
                    list.Add(new ObservationSource() { Name = "N/A", IsSelectable = false });
                }
                return list;
            }
        }

        public override Visibility HasSensorOffset => Visibility.Visible;

        protected override void OnObservationProviderChanged()
        {
            ObservationSources = new ObservableCollection<EditGeographic2DSourceViewModel>();
            foreach (var source in ObservationProvider.SourceItems)
            {
                ObservationSources.Add(new EditGeographic2DSourceViewModel(source as Geographic2DSource));
            }
        }

        protected override void AddRealTimeObservation(DataSource<Geographic2DObservation> dataSource)
        {
            if (dataSource != null)
            {
                // Each new source gets a fresh Guid and shares the provider's heading and
                // pitch/roll data providers. The base method is called even when dataSource is
                // null.
                var rtos = new RealTimeObservationStrategy<Geographic2DObservation>(dataSource);
                var os = new Geographic2DSource(System.Guid.NewGuid(), rtos, ObservationProvider.BodyStateObservationProvider.HeadingDataProvider, ObservationProvider.BodyStateObservationProvider.PitchRollDataProvider);
                ObservationSources.Add(new EditGeographic2DSourceViewModel(os));
                SequencingService.Resequence(ObservationSources);
            }

            base.AddRealTimeObservation(dataSource);
        }

        protected override bool CanAddRealTimeObservation(DataSource<Geographic2DObservation> dataSource)
        {
            return true;
        }

        protected override void AddSimulatedObservation(System.Type type)
        {
            // No source is added here; the existing list is only renumbered.
            SequencingService.Resequence(ObservationSources);
        }

        protected override bool CanAddSimulatedObservation(System.Type type)
        {
            return true;
        }

        protected override void RemoveObservation()
        {
            var item = selectedItem;
            if (item != null)
            {
                int index = ObservationSources.IndexOf(item);
                if (index >= 0)
                    ObservationSources.RemoveAt(index);
                // After removal the selection moves to the item now at the same position, or to
                // the last item. Removing index 2 of 3 leaves 2 items, and Clamp(2, −1, 1) gives
                // 1. Removing the only item gives Clamp(0, −1, −1) = −1, so no new item is
                // selected.
                index = MathHelpers.Clamp(index, -1, ObservationSources.Count - 1);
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
                int index = ObservationSources.IndexOf(SelectedItem);
                // Index 0 is already the top. The move reorders the list in place, and the
                // sequence numbers are then renewed.
                if (index > 0)
                {
                    ObservationSources.Move(index, index - 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveUp =>
            SelectedItem != null && ObservationSources.IndexOf(SelectedItem) != 0;

        protected override void MoveDown()
        {
            if (SelectedItem != null)
            {
                int index = ObservationSources.IndexOf(SelectedItem);
                if (index >= 0 && index < ObservationSources.Count - 1)
                {
                    ObservationSources.Move(index, index + 1);
                    SequencingService.Resequence(ObservationSources);
                }
            }
        }

        protected override bool CanMoveDown =>
            SelectedItem != null && !(ObservationSources.IndexOf(SelectedItem) == ObservationSources.Count - 1);

        public override void Save()
        {
            // Changed children write their own configuration before the list is compared with the
            // provider.
            foreach (var source in ObservationSources)
            {
                if (source.CanSave)
                {
                    source.Save();
                }
            }

            bool wereThereChanges = false;
            var updatedSources = new List<ObservationSource<Geographic2DObservation>>();
            foreach (var os in ObservationSources)
            { updatedSources.Add(os.ObservationSource); }

            // Sources held by the provider but no longer in the edited list are removed and then
            // unloaded. Except matches the sources using their default equality.
            var removedSources = ObservationProvider.SourceItems.Except(updatedSources).ToArray();
            if (removedSources.Any())
            {
                wereThereChanges = true;
                foreach (var source in removedSources)
                {
                    ObservationProvider.RemoveObservationSource(source);
                    source.Unload();
                    source.OnUnloaded();
                }
            }

            // Sources that are new in the list are added to the provider first and then loaded.
            var addedSources = updatedSources.Except(ObservationProvider.SourceItems).ToArray();
            if (addedSources.Any())
            {
                wereThereChanges = true;
                foreach (var source in addedSources)
                {
                    ObservationProvider.AddObservationSource(source);
                    source.Load();
                    source.OnLoaded();
                }
            }

            bool isResequenceRequired = false;
            // After the removals and additions above, the Ids are compared with the provider
            // position by position. The first mismatch is enough to trigger SortSources.
            for (int i = 0; i < updatedSources.Count; i++)
            {
                if (updatedSources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    isResequenceRequired = true;
                    break;
                }
            }

            if (isResequenceRequired)
            {
                wereThereChanges = true;
                ObservationProvider.SortSources();
            }

            // The best source is recomputed on every save, but listeners are notified only when
            // sources were removed, added or reordered.
            ObservationProvider.UpdateBestSource();

            if (wereThereChanges)
            {
                ObservationProvider.NotifySourcesChanged();
            }
        }

        public override void Revert()
        {
            base.Revert();
            // Only children with pending edits are reverted.
            foreach (var source in ObservationSources)
            {
                if (source.CanSave)
                {
                    source.Revert();
                }
            }

            var updatedSources = new List<ObservationSource<Geographic2DObservation>>();
            foreach (var os in ObservationSources)
            { updatedSources.Add(os.ObservationSource); }

            // Sources deleted from the list are restored by appending new child view models, and
            // sources added to the list are dropped again.
            var removedSources = ObservationProvider.SourceItems.Except(updatedSources).ToArray();
            if (removedSources.Any())
            {
                foreach (var source in removedSources)
                {
                    ObservationSources.Add(new EditGeographic2DSourceViewModel(source as Geographic2DSource));
                }
            }

            var addedSources = updatedSources.Except(ObservationProvider.SourceItems).ToArray();
            if (addedSources.Any())
            {
                foreach (var source in addedSources)
                {
                    var item = ObservationSources.FirstOrDefault(s => s.Geographic2DSource == source);
                    if (item != null)
                        ObservationSources.Remove(item);
                }
            }

            bool isResequenceRequired = false;
            updatedSources.Clear();
            foreach (var os in ObservationSources)
            { updatedSources.Add(os.ObservationSource); }

            // If the rebuilt list's order differs from the provider's, the list is cleared and
            // refilled in SequenceNumber order.
            for (int i = 0; i < updatedSources.Count; i++)
            {
                if (updatedSources[i].Id != ObservationProvider.SourceItems[i].Id)
                {
                    isResequenceRequired = true;
                    break;
                }
            }

            if (isResequenceRequired)
            {
                var sortedSource = ObservationSources.OrderBy(s => s.SequenceNumber).ToList();
                ObservationSources.Clear();
                foreach (var source in sortedSource)
                {
                    ObservationSources.Add(source);
                }
            }
        }

        public override bool CanSave
        {
            get
            {
                // A different count means a source was added or removed. Otherwise Save is offered
                // only if some child has unsaved changes.
                if (ObservationSources.Count != ObservationProvider.SourceItems.Count)
                    return true;

                foreach (var source in ObservationSources)

                {
                    if (source.CanSave)
                        return true;
                }
                return false;
            }
        }
    }
}
