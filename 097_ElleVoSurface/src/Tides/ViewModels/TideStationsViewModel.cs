/*
 * Lists tide stations from a tide service and lets a supervisor add, remove and edit them.
 * Construction subscribes to the service's TideStationsChanged event and loads the list, and
 * closing the screen unsubscribes. Selecting a station builds a TideStationViewModel for it,
 * activating the new editor and closing the previous one. Save, change checks and revert all pass
 * to that editor. Each reload asks a freshly created data service for the stations and assigns
 * them on the UI dispatcher.
 */
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.Tides.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Surface.Tides.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Caliburn.Micro;
    using ElleVo.Common;
    using ElleVo.Framework;
    using ElleVo.Framework.ViewModels;
    using ElleVo.NavViewCore.Tides;
    using ElleVo.Surface.Tides.Models;

    public sealed class TideStationsViewModel : SaveableScreen, IAddRemove
    {
        private readonly ITideService tideService;
        private IList<TideStation> tideStations;
        private TideStation selectedTideStation;
        private TideStationViewModel selectedTideStationViewModel;

        public TideStationsViewModel(ITideService tideService)
            : base(DialogButtons.Save | DialogButtons.Apply | DialogButtons.Close)
        {
            this.tideService = tideService;
            // The selected source type starts at the first entry, "File".
            this.TidalSourceTypes = new List<string> { "File", "Real Time" };
            SelectedTidalSourceType = TidalSourceTypes.First();
            this.AddRemoveButtonsViewModel =  new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);

            // The handler reloads the whole list. The subscription stays until the screen is
            // deactivated with close set to true.
            tideService.TideStationsChanged += OnTideStationsChanged;
            // No editor exists yet at this point, so this call only performs the initial load of
            // the station list.
            RevertChanges();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // A deactivation without closing keeps the subscription, so the list still follows
            // service changes while the screen is inactive.
            if (!close)
            {
                return;
            }

            this.tideService.TideStationsChanged -= OnTideStationsChanged;
        }

        private void OnTideStationsChanged(object sender, EventArgs e)
        {
            this.UpdateTideStations();
        }

        public List<string> TidalSourceTypes { get; set; }

        public string SelectedTidalSourceType { get; set; }

        public IList<TideStation> TideStations
        {
            get { return this.tideStations; }
            set
            {
                this.tideStations = value;
                this.NotifyOfPropertyChange(() => TideStations);
            }
        }

        public TideStation SelectedTideStation
        {
            get { return this.selectedTideStation; }
            set
            {
                // Assigning the station that is already selected does nothing, which keeps the
                // current editor and any unsaved edits in it.
                if (this.selectedTideStation != value)
                {
                    this.selectedTideStation = value;
                    if (selectedTideStation != null)
                    {
                        // Every new selection gets a fresh editor, built from the station, the
                        // service's data service and the tide service itself.
                        this.SelectedTideStationViewModel = new TideStationViewModel(this.selectedTideStation, this.tideService.TideDataService, tideService);
                    }
                    else
                    {
                        this.SelectedTideStationViewModel = null;
                    }
                    this.NotifyOfPropertyChange(() => SelectedTideStation);
                }
            }
        }

        public TideStationViewModel SelectedTideStationViewModel
        {
            get { return this.selectedTideStationViewModel; }
            set
            {
                if (this.selectedTideStationViewModel != value)
                {
                    if (this.selectedTideStationViewModel != null)
                    {
                        // The outgoing editor is deactivated with close set to true before the
                        // reference is replaced.
                        this.selectedTideStationViewModel.TryDeactivate(true);
                    }

                    this.selectedTideStationViewModel = value;

                    if (this.selectedTideStationViewModel != null)
                    {
                        this.selectedTideStationViewModel.TryActivate();
                    }

                    this.NotifyOfPropertyChange(() => SelectedTideStationViewModel);
                }
            }
        }

        // IAddRemove
        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
        /// <summary>
        /// Add does not touch the list itself. The new station shows up only when a reload runs,
        /// for example from TideStationsChanged.
        /// </summary>
        public async void Add()
        {
            var spec = new TideStationCreationSpec("New Tide Station", string.Empty, true, TideStationType.Predicted, null);
            await tideService.CreateTideStationAsync(spec);
        }

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public bool CanRemove()
        {
            // Remove needs both a selection and supervisor rights, while Add needs only supervisor
            // rights.
            return SelectedTideStation != null && Security.IsSupervisor;
        }

        public void Remove()
        {
            if (
                MessageBox.Show("Are you sure you wish to remove this tide station from the database?",
                    "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                tideService.RemoveTideStation(new TideStationRemoveSpec(SelectedTideStation));
                // Clearing the selection also sets the editor to null, which closes the editor of
                // the removed station.
                SelectedTideStation = null;
            }
        }

        public override void SaveChanges()
        {
            if (this.selectedTideStationViewModel != null)
            {
                this.selectedTideStationViewModel.SaveChanges();
            }
        }

        public override bool HasChanges()
        {
            // Returns false when nothing is selected, since only the selected station's editor can
            // hold changes.
            return this.selectedTideStationViewModel != null && selectedTideStationViewModel.HasChanges();
        }

        public override void RevertChanges()
        {
            if (this.selectedTideStationViewModel != null)
            {
                this.selectedTideStationViewModel.RevertChanges();
            }
            // The list is reloaded after the revert, so it matches the data source again.
            UpdateTideStations();
        }

        #region Utility

        private async void UpdateTideStations()
        {
            // Without a data service the list becomes empty. Passing an empty name to
            // NotifyOfPropertyChange signals that every property changed.
            if (this.tideService.TideDataService == null)
            {
                TideStations = new List<TideStation>();
                this.NotifyOfPropertyChange(string.Empty);
                return;
            }

            try
            {
                // A data service is created for each reload and disposed once the fetch finishes.
                using (var service = tideService.TideDataService.CreateTideDataService())
                {
                    var stations = await service.GetTideStationsAsync();
                    // Dispatcher.Invoke makes the assignment, and its change notification, run on
                    // the UI thread, whatever thread the await resumed on.
                    Application.Current.Dispatcher.Invoke(() => { TideStations = stations; });
                }

                // Refresh raises change notification for all bound properties after the new list
                // is set.
                this.Refresh();
            }
            catch
            {
            }
        }

        #endregion
    }
}
