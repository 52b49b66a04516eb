/*
 * Edits one tide station's details and shows its tide records for a chosen time range, both as a
 * list and as a timeline chart series. Editable properties are copied from the TideStation entity
 * by RevertChanges, compared against it by HasChanges and written back by SaveChanges. SaveChanges
 * then notifies the tide service. Record queries, imports and removals each open their own
 * ITideDataService through IDataService and dispose it afterwards. The SelectedStart/SelectedEnd
 * range is checked on every assignment. The navigation, zoom and import commands all end by
 * re-querying the range and pushing the results to TideRecords and the chart on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using static ElleVo.Common.Units.Length;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.LocalizedResources;
using ElleVo.Surface.Tides.Importers;
using ElleVo.Surface.Tides.Models;
using Microsoft.Win32;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Surface.Tides.ViewModels
{
    public sealed class TideStationViewModel : SaveableScreen, ITimeLineChartModel
    {
        /// <summary>
        /// Chart series handed to the timeline chart; it is rebuilt on every data update with the
        /// current datum label and elevation unit symbol.
        /// </summary>
        private readonly TideRecordSeries tideRecordSeries;
        /// <summary>
        /// Set from the selected vertical CRS name and passed to the series as its label on each
        /// update.
        /// </summary>
        private string datumLabel; 

        private readonly IDataService dataService;
        private readonly TideStation tideStation;

        private string name;
        private string description;
        private Geographic2D geographic2D;

        private IVerticalCrs selectedVerticalCrs;
        private IList<TideRecord> selectedTideRecords;
        private bool isBusy;
        private TideStationType stationType;
        private bool isUsed;
        private ITideService service;

        public TideStationViewModel(TideStation tideStation, IDataService dataService, ITideService service)
            : base(DialogButtons.Apply | DialogButtons.Revert)
        {
            TideRecords = new AddRangeObservableCollection<TideRecord>();
            this.service = service;
            this.tideStation = tideStation;
            this.dataService = dataService;
            tideRecordSeries = new TideRecordSeries(datumLabel, ElevationUnit.Symbol);

            // Written to the field directly, so no interval check or change notification runs. The
            // default view is the last day of stored data, or the day before the current UTC day
            // if there is none.
            selectedEnd = GetDataEndTime();
            selectedStart = selectedEnd.AddDays(-1);

            // Created before UpdateData, which calls SetExtents on it.
            TimeLineChartViewModel = new TimeLineChartViewModel(this);

            UpdateData();
            // Fills the editable properties from the entity and picks both CRS selections, which
            // SaveChanges and HasChanges later read.
            RevertChanges();
        }
        
        public EventHandler Changed;

        /// <summary>
        /// Raises Changed on the UI thread without waiting for it. Any exception from a handler is
        /// discarded, so one failing subscriber cannot break the caller.
        /// </summary>
        public void NotifyChanged()
        {           
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                EventHandler handler = Changed;
                if (handler != null)
                {
                    try { handler(this, new EventArgs()); }
                    catch { }
                }
            });
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            set
            {
                geographic2D = value;
                NotifyOfPropertyChange("Geographic2D");
            }
        }

        public IEnumerable<IProjectedCrs> AvailableHorizontalCrs
        {
            get { return Geodesy.Instance.ProjectedSystems; }
        }

        public IHorizontalCrs SelectedHorizontalCrs { get; set; }

        public IEnumerable<IVerticalCrs> AvailableVerticalCrs
        {
            get { return Geodesy.Instance.AvailableVerticalCrs; }
        }

        public IVerticalCrs SelectedVerticalCrs
        {
            get { return selectedVerticalCrs; }
            // Also refreshes datumLabel, which the chart picks up on the next data update. No
            // change notification is raised here; RevertChanges raises it explicitly.
            set
            {
                selectedVerticalCrs = value;
                if (selectedVerticalCrs != null)
                {
                    datumLabel = selectedVerticalCrs.CrsName;
                }
            }
        }

        public AddRangeObservableCollection<TideRecord> TideRecords { get; private set; }

        public IList<TideRecord> SelectedTideRecords
        {
            get { return selectedTideRecords; }
            set
            {
                // List does not override Equals, so this is a reference check. Any newly built
                // list always raises the notification.
                if (!Equals(value, selectedTideRecords))
                {
                    selectedTideRecords = value;
                    NotifyOfPropertyChange("SelectedTideRecords");
                }
            }
        }
        /// <summary>
        /// Longest range SelectedStart..SelectedEnd may span; ValidateDisplayInterval enforces it.
        /// </summary>
        private static readonly TimeSpan MaxDataPeriod = TimeSpan.FromDays(180);

        private DateTime selectedStart;
        public DateTime SelectedStart
        {
            get { return selectedStart; }
            set
            {
                // The check runs before notifying, so bindings read the already corrected range.
                if (selectedStart != value)
                {
                    selectedStart = value;
                    ValidateDisplayInterval();
                    NotifyOfPropertyChange("SelectedStart");
                }
            }
        }

        private DateTime selectedEnd;
        public DateTime SelectedEnd
        {
            get { return selectedEnd; }
            set
            {
                if (selectedEnd != value)
                {
                    selectedEnd = value;
                    ValidateDisplayInterval();
                    NotifyOfPropertyChange("SelectedEnd");
                }
            }
        }

        public DateTime DisplayStart { get; set; } 
        public DateTime DisplayEnd { get; set; }

        /// <summary>
        /// While true, ImportCommand cannot execute, which blocks a second import from starting
        /// during one in progress.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (value != isBusy)
                {
                    isBusy = value;
                    NotifyOfPropertyChange("IsBusy");
                }
            }
        }

        public TideStationType StationType
        {
            get { return stationType; }
            set
            {
                stationType = value;
                NotifyOfPropertyChange("StationType");
            }
        }

        /// <summary>
        /// Pairs each station type with its localized label for display. The sequence is produced
        /// again on every enumeration.
        /// </summary>
        public IEnumerable<Tuple<TideStationType, string>> AvailableStationTypes
        {
            get
            {
                yield return Tuple.Create(TideStationType.Predicted, Strings.PredictedLabel);
                yield return Tuple.Create(TideStationType.Observed, Strings.ObservedLabel);
            }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                isUsed = value;
                NotifyOfPropertyChange("IsUsed");
            }
        }

        /// <summary>
        /// An end before the start is moved to start + 1 day. A span over MaxDataPeriod shows a
        /// warning and is clamped. For example, start 1 Jan and end 31 Dec of a non-leap year gives
        /// an end of 30 Jun, which is 180 days later.
        /// </summary>
        private void ValidateDisplayInterval()
        {
            if (selectedEnd < selectedStart)
            {
                selectedEnd = selectedStart.AddDays(1);
            }

            if (selectedEnd - selectedStart > MaxDataPeriod)
            {
                MessageBox.Show("The retrieval limit is 31 days", "Range Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                // Goes through the property, so the check runs again. The span is now exactly
                // MaxDataPeriod, which passes and ends the recursion.
                SelectedEnd = selectedStart + MaxDataPeriod;
            }
        }

        /// <summary>
        /// Converts the view's non-generic selection into a new typed list. Cast throws if any item
        /// is not a TideRecord.
        /// </summary>
        internal void SetSelectedItems(IList items)
        {
            SelectedTideRecords = items.Cast<TideRecord>().ToList();            
        }

        public TimeLineChartViewModel TimeLineChartViewModel { get; private set; }
        public SeriesViewModel TimeLineChartSeries { get { return tideRecordSeries; } }

        private ICommand updateDataCommand;
        public ICommand UpdateDataCommand
        {
            // Created once on first access and cached; always executable.
            get { return updateDataCommand ?? (updateDataCommand = new AsyncDelegateCommand(UpdateDataAsync, () => true)); }
        }

        /// <summary>
        /// Queries every record of the station and returns the latest timestamp. With no records
        /// (or a failed query, which returns an empty list), it returns the current UTC time
        /// truncated by the day-length span.
        /// </summary>
        private DateTime GetDataEndTime()
        {
            DateTime timeNow = DateTime.UtcNow.Truncate(TimeSpan.TicksPerDay);

            var items = GetRecordsQuery(DateTime.MinValue, DateTime.MaxValue);

            if (items.Any())
            {
                return items.Max(s => s.DateTimeUtc);
            }

            return timeNow;
        }

        private async void UpdateDataStartAndEndTimes()
        {
        }

        /// <summary>
        /// Blocking query for the station's records between start and end. On failure it shows the
        /// error and returns an empty list, so callers treat an error the same as no data. The
        /// service is disposed after each call.
        /// </summary>
        private List<TideRecord> GetRecordsQuery(DateTime start, DateTime end)
        {
            using (ITideDataService service = dataService.CreateTideDataService())
            {
                try
                {
                    return service.GetTideRecords(tideStation.TideStationId, start, end);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Failed to load tide records {0}", ex.Message), "Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return new List<TideRecord>();
        }

        /// <summary>
        /// Async counterpart of GetRecordsQuery with the same error handling and empty-list
        /// fallback.
        /// </summary>
        private async Task<List<TideRecord>> GetRecordsQueryAsync(DateTime start, DateTime end)
        {
            using (ITideDataService tideDataService = dataService.CreateTideDataService())
            {
                try
                {
                    return await tideDataService.GetTideRecordsAsync(tideStation.TideStationId, start, end);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Failed to load tide records {0}", ex.Message), "Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return new List<TideRecord>();
        }

        /// <summary>
        /// Synchronous load used only by the constructor. With no records it leaves the list, chart
        /// extents and series untouched.
        /// </summary>
        private void UpdateData()
        {
            // ToUniversalTime treats Local and Unspecified kinds as local time and leaves Utc
            // values unchanged.
            DateTime startTimeUtc = SelectedStart.ToUniversalTime();
            DateTime endTimeUtc = SelectedEnd.ToUniversalTime();

            var allRecords = GetRecordsQuery(startTimeUtc, endTimeUtc);
            if (allRecords.Any())
            {
                TimeLineChartViewModel.SetExtents(allRecords.Min(s => s.DateTimeUtc), allRecords.Max(s => s.DateTimeUtc));
                TideRecords.Reset(allRecords);

                tideRecordSeries.UpdateData(datumLabel, ElevationUnit.Symbol, allRecords, startTimeUtc, endTimeUtc);
            }
        }

        /// <summary>
        /// Queries the selected range off the UI thread, then posts the collection and chart
        /// updates to the dispatcher because they are bound to the view.
        /// </summary>
        private async Task UpdateDataAsync()
        {
            DateTime startTimeUtc = SelectedStart.ToUniversalTime();
            DateTime endTimeUtc = SelectedEnd.ToUniversalTime();

            var allRecords = await GetRecordsQueryAsync(startTimeUtc, endTimeUtc);
            if (allRecords.Any())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Extents come from the returned records, not the requested range, so the
                    // chart fits the data actually found.
                    TimeLineChartViewModel.SetExtents(allRecords.Min(s => s.DateTimeUtc), allRecords.Max(s => s.DateTimeUtc));
                    TideRecords.Reset(allRecords);

                    tideRecordSeries.UpdateData(datumLabel, ElevationUnit.Symbol, allRecords, startTimeUtc, endTimeUtc);
                }));
            }
            else
            {
                // With no records, only the list and series are reset to empty. The chart keeps
                // its previous extents.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TideRecords.Reset(allRecords);

                    tideRecordSeries.UpdateData(datumLabel, ElevationUnit.Symbol, allRecords, startTimeUtc, endTimeUtc);
                }));
            }
        }

        private ICommand previousPeriodCommand;
        public ICommand PreviousPeriodCommand
        {
            get { return previousPeriodCommand ?? (previousPeriodCommand = new AsyncDelegateCommand(PreviousPeriod, () => true)); }
        }

        /// <summary>
        /// Moves the range back by its own length and reloads. Each second assignment reads the
        /// value just set by the first.
        /// </summary>
        private async Task PreviousPeriod()
        {
            // Exactly one calendar month steps by months. For example, 1 Feb–1 Mar becomes 1 Jan–1
            // Feb (31 days), where stepping by the 28-day span would give 4 Jan–1 Feb.
            if (SelectedStart.AddMonths(1) == SelectedEnd) // show month at a time
            {
                SelectedEnd = SelectedStart;
                SelectedStart = SelectedEnd.AddMonths(-1);
            }
            else
            {
                // Any other range steps back by its exact span, so 1 Jan 00:00–1 Jan 12:00 becomes
                // 31 Dec 12:00–1 Jan 00:00.
                var period = SelectedEnd - SelectedStart;
                SelectedEnd = SelectedStart;
                SelectedStart = SelectedEnd - period;
            }

            await UpdateDataAsync();
        }

        private ICommand nextPeriodCommand;
        public ICommand NextPeriodCommand
        {
            get { return nextPeriodCommand ?? (nextPeriodCommand = new AsyncDelegateCommand(NextPeriod, () => true)); }
        }

        /// <summary>
        /// Mirror of PreviousPeriod: moves forward by one calendar month or by the current span,
        /// then reloads.
        /// </summary>
        private async Task NextPeriod()
        {
            if (SelectedStart.AddMonths(1) == SelectedEnd) // show month at a time
            {
                SelectedStart = SelectedEnd;
                SelectedEnd = SelectedEnd.AddMonths(1);
            }
            else
            {
                var period = SelectedEnd - SelectedStart;
                SelectedStart = SelectedEnd;
                SelectedEnd = SelectedStart + period;
            }

            await UpdateDataAsync();
        }

        private ICommand zoomExtentsCommand;
        public ICommand ZoomExtentsCommand
        {
            get { return zoomExtentsCommand ?? (zoomExtentsCommand = new AsyncDelegateCommand(ZoomExtents, () => true)); }
        }

        /// <summary>
        /// Sets the range to the first and last record of the station and reloads. If there are no
        /// records (or the query fails), the range is left as is.
        /// </summary>
        private async Task ZoomExtents()
        {
            var allRecords = await GetRecordsQueryAsync(DateTime.MinValue, DateTime.MaxValue);

            if (!allRecords.Any())
            {
                return;
            }

            // Start is assigned before end, and each assignment runs the interval check. A data
            // span over MaxDataPeriod therefore triggers the warning and is clamped.
            SelectedStart = allRecords.Min(s => s.DateTimeUtc);
            SelectedEnd = allRecords.Max(s => s.DateTimeUtc);

            await UpdateDataAsync();
        }

        private ICommand importCommand;
        public ICommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    // The command parameter names the importer, as mapped by CreateImporter.
                    importCommand = new AsyncDelegateCommand<string>(ImportDataAsync,
                        param => { return !IsBusy; });
                }
                return importCommand;
            }
        }

        /// <summary>
        /// Maps a format name to its importer. Any other name throws NotImplementedException.
        /// </summary>
        private static ITideImporter CreateImporter(string type)
        {
            switch (type)
            {
                case "Generic":
                    return new GenericTideImporter();
                case "CSV (1)":
                    return new CSVHHmmDDMMYYYVTideImporter();
                case "Tordatra":
                    return new TordatraTideImporter();
                case "Lanriza":
                    return new LanrizaTideImporter();
                case "NOAA":
                    return new NoaaTideImporter();
                default:
                    throw new NotImplementedException(type);
            }
        }

        private async Task ImportDataAsync(string mode)
        {
            // Runs before the try block, so an unknown mode is not caught by this method's
            // handler.
            ITideImporter importer = CreateImporter(mode);

            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = "Select Tide Files",
                Filter = "Tide files (*.*)|*.*",
                Multiselect = true
            };

            try
            {
                // Nothing happens, and IsBusy stays unchanged, if the dialog is cancelled.
                if (openFileDialog.ShowDialog() == true)
                {
                    IsBusy = true;

                    List<TideRecord> newItems = new List<TideRecord>();
                    // Files are parsed one after another in dialog order, and their records are
                    // concatenated into a single batch.
                    foreach (var fileName in openFileDialog.FileNames)
                    {
                        newItems.AddRange(await importer.LoadTidesAsync(fileName));
                    }

                    using (ITideDataService tideDataService = dataService.CreateTideDataService())
                    {
                        // Item1 holds the number of added records and Item2 the number of updated
                        // ones, as shown in the message below.
                        Tuple<int, int> addedUpdated = await tideDataService.AddOrUpdateTideRecordsAsync(tideStation.TideStationId, newItems);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(String.Format("Added {0} and updated {1} tide records.", addedUpdated.Item1, addedUpdated.Item2), "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                        });

                        // The new range runs from the first to the last imported record in list
                        // order. Each assignment runs the interval check, and the data is then
                        // reloaded to show the import.
                        if (newItems.Count > 0)
                        {
                            SelectedEnd = newItems[newItems.Count - 1].DateTimeUtc;
                            SelectedStart = newItems[0].DateTimeUtc;
                            
                            await UpdateDataAsync();
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(String.Format("Failed to load tide records: {0}", ex.Message), "Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });

                Trace.WriteLine(ex.Message);
            }
            finally
            {
                // Reset in every outcome, so ImportCommand becomes executable again even after a
                // failure.
                IsBusy = false;
            }
        }


        private RelayCommand exportCommand;

        public ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new RelayCommand(
                        param => { ExportData(); },
                        param => { return true; });
                }
                return exportCommand;
            }
        }

        private void ExportData()
        {
            MessageBox.Show("Not implemented");
        }

        private ICommand removeTideRecordsCommand;

        public ICommand RemoveTideRecordsCommand
        {
            get
            {
                if (removeTideRecordsCommand == null)
                {
                    // Removes the current selection. It is enabled only when a selection exists
                    // and the user is a supervisor.
                    removeTideRecordsCommand = new AsyncDelegateCommand(() => RemoveTideRecordsAsync(SelectedTideRecords),
                        () => SelectedTideRecords != null && Security.IsSupervisor);
                }
                return removeTideRecordsCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation, with No as the default button, then removes the records through a
        /// new data service. It reports the count, clears IsBusy and reloads the current range.
        /// </summary>
        private async Task RemoveTideRecordsAsync(IList<TideRecord> items)
        {
            int numRemoved = 0;
            
            if (items == null)
            {
                return;
            }

            MessageBoxResult confirmation = MessageBox.Show(String.Format("Are you sure you want to remove {0} tide records?", items.Count), "Confirm",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No);

            if (confirmation != MessageBoxResult.Yes)
            {
                return;
            }

            IsBusy = true;

            using (ITideDataService tideDataService = dataService.CreateTideDataService())
            {
                try
                {
                    // The count of removed records comes from the data service and is shown in the
                    // message below.
                    numRemoved = await tideDataService.RemoveTideRecordsAsync(tideStation.TideStationId, items);

                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Failed to remove tide records: {0}", ex.Message), "Remove Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                MessageBox.Show(String.Format("Removed {0} tide records.", numRemoved), "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                IsBusy = false;

                await UpdateDataAsync();
            }
        }

        /// <summary>
        /// Copies the edited values into the entity and saves it. The CRS lines require both
        /// selections to be non-null, which RevertChanges sets up from the first available CRS when
        /// there is no match.
        /// </summary>
        public override void SaveChanges()
        {
            tideStation.Name = name;
            tideStation.Geographic2D = Geographic2D;
            tideStation.Description = Description;
            tideStation.HorzSRID = SelectedHorizontalCrs.CrsCode;
            tideStation.VertSRID = SelectedVerticalCrs.CrsCode;
            tideStation.StationType = StationType;           
            tideStation.IsUsed = isUsed;
         
            using (ITideDataService tideDataService = dataService.CreateTideDataService())
            {
                try
                {
                    tideDataService.SaveTideStation(tideStation);

                    // Sent only after a successful save, so listeners never hear of an unsaved
                    // change.
                    service.NotifyChanged(tideStation);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Failed to save changes: {0}", ex.Message), "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Copies the entity into the editable properties, then matches the stored SRIDs against
        /// the available CRS lists. If a code is not found, the first available CRS is selected
        /// instead.
        /// </summary>
        public override void RevertChanges()
        {
            Name = tideStation.Name;
            Geographic2D = tideStation.Geographic2D;
            Description = tideStation.Description;
            IsUsed = tideStation.IsUsed;
            StationType = tideStation.StationType;           

            SelectedHorizontalCrs = AvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == tideStation.HorzSRID);
            SelectedVerticalCrs = AvailableVerticalCrs.FirstOrDefault(s => s.CrsCode == tideStation.VertSRID);

            if (SelectedHorizontalCrs == null)
            {
                SelectedHorizontalCrs = AvailableHorizontalCrs.FirstOrDefault();
            }

            if (SelectedVerticalCrs == null)
            {
                SelectedVerticalCrs = AvailableVerticalCrs.FirstOrDefault();
            }

            // The CRS selections raise no notifications of their own, so the view is told here.
            NotifyOfPropertyChange("SelectedHorizontalCrs");
            NotifyOfPropertyChange("SelectedVerticalCrs");
        }

        /// <summary>
        /// Compares each editable value with the entity and returns at the first difference.
        /// </summary>
        public override bool HasChanges()
        {
            if (Name != tideStation.Name)
            {
                return true;
            }            

            // Latitude and longitude are compared one by one rather than as a whole Geographic2D
            // value.
            if (Geographic2D.Lat != tideStation.Geographic2D.Lat)
            {
                return true;
            }

            if (Geographic2D.Lon != tideStation.Geographic2D.Lon)
            {
                return true;
            }

            if (Description != tideStation.Description)
            {
                return true;
            }

            // The CRS comparisons read CrsCode from the selections, so they also rely on the
            // non-null selections set up by RevertChanges.
            if (tideStation.HorzSRID != SelectedHorizontalCrs.CrsCode)
            {
                return true;
            }

            if (tideStation.VertSRID != SelectedVerticalCrs.CrsCode)
            {
                return true;
            }

            if(tideStation.IsUsed != IsUsed)
            {
                return true;
            }
          
            if (tideStation.StationType != StationType)
            {
                return true;
            }
           
            return false;
        }
    }
}
