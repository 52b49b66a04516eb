/*
 * Edit screen for the whole collection of data-to-observation configs. A working copy of the
 * collection is made, and each of its map entries is wrapped in a DataToObsConfigViewModel, which
 * keeps its own copy in turn. Add and Remove change only the working copy and the item list.
 * SaveChanges first pushes every item's edits into its entry of the working copy, then copies the
 * working copy into the original collection. The selected observation type decides what Add
 * creates.
 */
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Reports;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class DataToObsServiceViewModel : SaveableScreen, IAddRemove
    {

        private readonly DataToObsCollectionConfig dataToObsMaps;
        /// <summary>
        /// Working copy of dataToObsMaps; Items are built over the entries in its Maps.
        /// </summary>
        private readonly DataToObsCollectionConfig local;
        private DataToObsConfigViewModel selectedItem;
        private BindableCollection<IUniqueFieldType> availableFields;

        public DataToObsServiceViewModel(
            DataToObsCollectionConfig dataToObsMaps, BindableCollection<IUniqueFieldType> availableFields)
            : base(DialogButtons.Save | DialogButtons.Revert)
        {
            this.dataToObsMaps = dataToObsMaps;
            this.availableFields = availableFields;
            local = new DataToObsCollectionConfig(dataToObsMaps);
            DisplayName = "Data to Observation Maps";
            
            AvailableObservationTypes =  new BindableCollection<ObsTypeReference>(
                DataToObsFactory.ObservationTypesToFriendlyNames.OrderBy(s=>s.Name));

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Remove | AddRemoveButtons.Add, this);
            // Defaults to the first type in name order, so Add is enabled whenever the factory
            // lists any type; it is null when the factory lists none.
            SelectedTypeReference = AvailableObservationTypes.FirstOrDefault();
            
            Items = new BindableCollection<DataToObsConfigViewModel>();

            foreach (var mapset in local.Maps)
            {
                Items.Add(new DataToObsConfigViewModel(mapset, availableFields));
            }
        }

        public DataToObsCollectionConfig Model => dataToObsMaps;

        public BindableCollection<ObsTypeReference> AvailableObservationTypes { get; }

        public ObsTypeReference SelectedTypeReference { get; set; }

        public BindableCollection<DataToObsConfigViewModel> Items { get; }

        public DataToObsConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public override bool HasChanges()
        {
            // This catches maps that were added or removed; edits made inside a map are seen only
            // by asking each item.
            if (!dataToObsMaps.Equals(local))
            {
                return true;
            }

            return Items.Any(s => s.HasChanges());
        }

        public override void SaveChanges()
        {
            foreach (var item in Items)
            {
                // Items save first so the entries in local carry their edits before local is
                // copied into the original.
                item.SaveChanges();
            }
            dataToObsMaps.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(dataToObsMaps);
            // The item view models are rebuilt because each one holds copies taken from the old
            // entries in local.
            Items.Clear();
            foreach (var map in local.Maps)
            {
                Items.Add(new DataToObsConfigViewModel(map, availableFields));
            }

            Refresh();
        }

        public bool CanRemove() => SelectedItem != null;

        public void Remove()
        {
            // Expects a selected item, as checked by CanRemove; Config is the entry in local that
            // the item was built over.
            local.Remove(SelectedItem.Config);
            Items.Remove(SelectedItem);
        }

        public bool CanAdd() => SelectedTypeReference != null;

        public void Add()
        {
            var newItem = DataToObsFactory.CreateForType(SelectedTypeReference.Type, SelectedTypeReference.Name);
            Add(newItem);
        }

        public void Add(DataToObsConfig newItem)
        {
            local.Add(newItem);
            Items.Add(new DataToObsConfigViewModel(newItem, availableFields));
        }

        /// <summary>
        /// Builds a config for the given type under a custom name without adding it; callers pass
        /// the result to Add(DataToObsConfig).
        /// </summary>
        public DataToObsConfig Create(ObsTypeReference obsTypeReference, string customName) =>
            DataToObsFactory.CreateForType(obsTypeReference.Type, customName);
        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; } 
    }
}
