/*
 * Lists the stations of a calibration as StationDataViewModel items and tracks one selected item,
 * the only one activated and checked for unsaved edits. RevertChanges rebuilds the items from the
 * calibration's station list. SaveChangesAsync saves the selected item and then makes the
 * calibration's list match the models held by the items. A command toggles whether the list is
 * shown, and it is enabled only while a station is selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Exceptions;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public sealed class StationsViewModel : AsyncSaveableScreen
    {
        private readonly UsblCalibration cal;

        private StationDataViewModel selectedItem = null;
        public StationDataViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                // The old item is deactivated with close set to true before the new one is
                // activated, so this setter leaves at most one item active. The change notice
                // fires even when the value is unchanged.
                if (selectedItem != value)
                {
                    if (selectedItem != null)
                    {
                        selectedItem.TryDeactivate(true);
                    }
                    selectedItem = value;
                    if (selectedItem != null)
                    {
                        selectedItem.TryActivate();
                    }
                }
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }
        private bool showList = false;
        public bool ShowList
        {
            get => showList;
            set
            {
                showList = value;
                NotifyOfPropertyChange(nameof(ShowList));
            }
        }

        private RelayCommand showHideListCommand;

        public StationsViewModel (UsblCalibration cal, DialogButtons buttons = DialogButtons.OKCancelApply) : base(buttons)
        {
            this.DisplayName = "Stations";
            this.cal = cal;
            ShowList = true;

            // Items must exist before RevertChanges, which clears and refills it. Nothing is
            // selected yet, so RevertChanges only builds the list, and the first station is
            // selected afterwards, or null if the calibration has no stations.
            Items = new AddRangeObservableCollection<StationDataViewModel>();
            RevertChanges();
            SelectedItem = Items.FirstOrDefault ();
        }

        void OnStationsReset (object sender, EventArgs e) => RevertChanges ();

        public AddRangeObservableCollection<StationDataViewModel> Items { get; set; }

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public ICommand ShowHideListCommand => showHideListCommand ??
            (showHideListCommand = new RelayCommand(param => ShowHideList(), param => CanShowHideList()));
        void ShowHideList() => ShowList = !showList;

        public bool CanShowHideList() => SelectedItem != null;

        public override bool HasChanges()
        {
            // Only the selected item is checked for edits.
            if (SelectedItem != null && SelectedItem.HasChanges())
                return true;

            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            if (SelectedItem != null && SelectedItem.HasChanges())
                SelectedItem.RevertChanges();

            // After the rebuild, the selection moves to the new view model of the same station.
            var selectedModel = SelectedItem?.Model;
            Items.Clear();

            foreach (var stationData in cal.StationDataList)
            {
                var sdVm = new StationDataViewModel(stationData, cal, false);
                Items.Add(sdVm);
            }

            // If the old model is not in the rebuilt list, FirstOrDefault yields null and the
            // selection is cleared. A found match is activated through the setter.
            if (SelectedItem != null)
                SelectedItem = Items.FirstOrDefault(s => Equals(s.Model, selectedModel));
        }

        public override async Task SaveChangesAsync()
        {
            if (SelectedItem != null && SelectedItem.HasChanges())
                await SelectedItem.SaveChangesAsync();

            // ToArray fixes each difference before the list is changed, because Except reads
            // cal.StationDataList lazily. Example: items holding A and B against a list of B and C
            // add A here, and C is removed below, leaving B and A. Except also collapses
            // duplicates.
            foreach (var item in Items.Select(s => s.Model).Except(cal.StationDataList).ToArray())
                cal.StationDataList.Add(item);

            foreach (var item in cal.StationDataList.Except(Items.Select(s => s.Model)).ToArray())
                cal.StationDataList.Remove(item);
        }
    }
}
