/*
 * Edits a working copy of a DataQuery's settings and its ordered list of column formatters.
 * SaveChanges writes the copy back into the query and RevertChanges reloads it from the query. The
 * list of data sources that can be added comes from the data source selector. UpdateDataSources
 * rebuilds that list whenever the selection, the formatters or the saved query change, leaving out
 * sources that already have a formatter. Formatter view models enter and leave Items only through
 * AddHandler and RemoveHandler, which keep their FormatterChanged subscriptions paired. A change
 * event then reaches the query as NotifyChanged, except while SaveChanges is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Charts;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.ViewModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.ViewModels;
using ElleVo.Framework;
using ElleVo.ResourceLibrary.Common;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.DataArchive.Query.ViewModels
{
    internal class DataQueryConfigurationViewModel : SaveableScreen
    {
        /// <summary>
        /// Has no change notification; RevertChanges overwrites the Utc default from the query
        /// during construction.
        /// </summary>
        public DateTimeKind TimeStampKind { get; set; } = DateTimeKind.Utc;

        // ReSharper disable once RedundantNameQualifier
        public DataQueryConfigurationViewModel(ElleVo.DataArchive.Query.Models.DataQuery dataQuery,
            DataSourceSelectorViewModel dataSourceSelectorViewModel,
            DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            DisplayName = "Data Query Configuration";
            this.dataQuery = dataQuery;
            // Both collections must exist before DataSourceSelectorViewModel is assigned, because
            // its setter calls UpdateDataSources. That method clears availableDataSources and
            // filters against Items.
            availableDataSources = new AddRangeObservableCollection<DataSource>();
            Items = new AddRangeObservableCollection<FormatterViewModel>();
            DataSourceSelectorViewModel = dataSourceSelectorViewModel;
            // Starts as a copy of the shared format options; NewTimeStampFormatItem may append
            // formats to this copy only.
            TimeStampFormats = new BindableCollection<string>(TimeController.DateTimeFormatOptions.ToList());
            AvailableOutputTypes = new BindableCollection<OutputTypeDescription>
            {
                // ReSharper disable once RedundantNameQualifier
                new OutputTypeDescription(ElleVo.DataArchive.Query.Models.OutputType.TimeSeries, "Time Series"),
                // ReSharper disable once RedundantNameQualifier
                new OutputTypeDescription(ElleVo.DataArchive.Query.Models.OutputType.Statistics, "Statistics")
            };
            // Fills every editable field and Items from dataQuery, then refreshes the available
            // sources against the loaded formatters.
            RevertChanges();
        }

        /// <summary>
        /// When the screen closes, every formatter view model is detached so that none keeps
        /// raising NotifyChanged on the query.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // RemoveHandler removes the first item on each pass, so the loop ends once Items
                // is empty.
                while (Items.Any())
                {
                    RemoveHandler(Items.First());
                }
            }

            base.OnDeactivate(close);
        }

        #region DataSourceSelectorViewModel

        private DataSourceSelectorViewModel dataSourceSelectorViewModel;

        public DataSourceSelectorViewModel DataSourceSelectorViewModel
        {
            get { return dataSourceSelectorViewModel; }
            // Moves the SelectionChanged subscription from the old selector to the new one. It
            // then refreshes at once, so the available sources match the new selector without
            // waiting for an event.
            set
            {
                if (dataSourceSelectorViewModel != null)
                {
                    dataSourceSelectorViewModel.SelectionChanged -= OnSelectionChanged;
                }
                dataSourceSelectorViewModel = value;
                if (dataSourceSelectorViewModel != null)
                {
                    dataSourceSelectorViewModel.SelectionChanged += OnSelectionChanged;
                    OnSelectionChanged(this, EventArgs.Empty);
                }
            }
        }
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Only subscribed while dataSourceSelectorViewModel is non-null, so the field can be
            // read without a check here.
            UpdateDataSources(dataSourceSelectorViewModel.DataSources);
        }


        #endregion

        #region DataSource

        private DataSource selectedDataSource;

        public DataSource SelectedDataSource
        {
            get { return selectedDataSource; }
            set
            {
                // Single and multiple source selection exclude each other: setting one clears the
                // other's field, without a change notification for the cleared one.
                if (selectedDataSource != value)
                {
                    selectedDataSource = value;
                    selectedDataSources = null;
                    NotifyOfPropertyChange(nameof(SelectedDataSource));
                }
            }
        }


        private IEnumerable<DataSource> selectedDataSources;
        public IEnumerable<DataSource> SelectedDataSources
        {
            get
            {
                return selectedDataSources;
            }
            set
            {
                // Reference comparison, so assigning the same enumerable instance again raises
                // nothing.
                if (value != selectedDataSources)
                {
                    selectedDataSources = value;
                    selectedDataSource = null;
                    NotifyOfPropertyChange(nameof(SelectedDataSources));
                }
            }
        }

        #endregion

        #region DataQuery
        /// <summary>
        /// Assigned only in the constructor; every save and revert works against this one instance.
        /// </summary>
        private ElleVo.DataArchive.Query.Models.DataQuery dataQuery;

        public ElleVo.DataArchive.Query.Models.DataQuery DataQuery
        {
            get { return dataQuery; }
        }

        #endregion

        #region Name

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                // Notifies even when the value is unchanged.
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        #endregion

        #region Description

        private string description;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        #endregion

        #region Formatter ViewModels

        #region SelectedItem

        private FormatterViewModel selectedItem;

        public FormatterViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Same exclusive pairing as the data source selection: SelectedItem clears
                // selectedItems and SelectedItems clears selectedItem. CanRemove and Remove read
                // both fields.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    selectedItems = null;
                    NotifyOfPropertyChange(nameof(SelectedItem));
                }
            }
        }


        private IEnumerable<FormatterViewModel> selectedItems;
        public IEnumerable<FormatterViewModel> SelectedItems
        {
            get
            {
                return selectedItems;
            }
            set
            {
                if (value != selectedItems)
                {
                    selectedItems = value;
                    selectedItem = null;
                    NotifyOfPropertyChange(nameof(SelectedItems));
                }
            }
        }


        #endregion

        #region Items

        /// <summary>
        /// The order here becomes the column order of the query when SaveChanges rebuilds
        /// dataQuery.Formatters.
        /// </summary>
        public AddRangeObservableCollection<FormatterViewModel> Items { get; set; }

        #endregion

        #endregion

        #region DataSourceSelector

        public DataSourceSelectorViewModel DataSourceSelector { get; private set; }

        private readonly AddRangeObservableCollection<DataSource> availableDataSources;
        
        public AddRangeObservableCollection<DataSource> AvailableDataSources
        {
            get { return availableDataSources; }
        }
        #endregion

        #region TimeKinds

        /// <summary>
        /// Offers only Utc and Local; Unspecified is not listed.
        /// </summary>
        public IEnumerable<DateTimeKind> AvailableTimeKinds
        {
            get
            {
                yield return DateTimeKind.Utc;
                yield return DateTimeKind.Local;
            }
        }

        #endregion

        #region TimeSeriesFormat

        public BindableCollection<string> TimeStampFormats { get; }

        /// <summary>
        /// Lets a view type a format that is not in the list. A new, non-empty value is appended
        /// once and selected, so entering "HH:mm" twice adds it only the first time. Null or empty
        /// input is ignored, leaving TimeStampFormat as it was.
        /// </summary>
        public string NewTimeStampFormatItem
        {
            get { return TimeStampFormat; }
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                if (!TimeStampFormats.Contains(value))
                {
                    TimeStampFormats.Add(value);
                }
                TimeStampFormat = value;
            }
        }

        private string timeStampFormat;

        public string TimeStampFormat
        {
            get { return timeStampFormat; }
            set
            {
                if (timeStampFormat == value) return;
                timeStampFormat = value;
                NotifyOfPropertyChange(nameof(TimeStampFormat));
            }
        }

        #endregion

        #region OutputType

        /// <summary>
        /// Pairs an OutputType with its display text so a list control can bind to both.
        /// </summary>
        public class OutputTypeDescription
        {
            public OutputTypeDescription(OutputType type, string description)
            {
                Type = type;
                Description = description;
            }

            public OutputType Type { get; }

            public string Description { get; }
        }

        public BindableCollection<OutputTypeDescription> AvailableOutputTypes { get; }

        private OutputType selectedOutputType;

        public OutputType SelectedOutputType
        {
            get { return selectedOutputType; }
            set
            {
                if (value == selectedOutputType) return;
                // IsTimeSeries and IsRollUp are derived from this value, so both are notified with
                // it.
                selectedOutputType = value;
                NotifyOfPropertyChange(nameof(SelectedOutputType));
                NotifyOfPropertyChange(nameof(IsTimeSeries));
                NotifyOfPropertyChange(nameof(IsRollUp));
            }
        }

        public bool IsTimeSeries
        {
            get { return SelectedOutputType == OutputType.TimeSeries; }
        }

        public bool IsRollUp
        {
            // True for every output type other than TimeSeries, which makes it true for Statistics
            // among the offered types.
            get { return !IsTimeSeries; }
        }

        #endregion

        #region KeyFormatter

        /// <summary>
        /// Keeps the key separately from KeyFormatter, so a key id loaded from the query survives
        /// when no item matches it. HasChanges compares it with the query and SaveChanges writes it
        /// back.
        /// </summary>
        private Guid keyFormatterId = Guid.Empty;
        private FormatterViewModel keyFormatter;

        public FormatterViewModel KeyFormatter
        {
            get { return keyFormatter; }
            set
            {
                if (keyFormatter != value)
                {
                    keyFormatter = value;
                    // A non-null formatter updates keyFormatterId, which SaveChanges writes into the
                    // query. Null leaves keyFormatterId and the query key as they were.
                    if (keyFormatter != null)
                    {
                        keyFormatterId = keyFormatter.Formatter.Id;
                    }

                    NotifyOfPropertyChange(nameof(KeyFormatter));
                }
            }
        }

        #endregion

        #region OutputInterval

        private TimeSpan outputInterval;

        public TimeSpan OutputInterval
        {
            get
            {
                return outputInterval;
            }
            set
            {
                // The lower bound depends on QueryMethod at the moment of assignment: 1 s for
                // MinInterval, otherwise 0.1 s, with 1 day as the upper bound. For example, 0.5 s
                // stays 0.5 s under FixedInterval but becomes 1 s under MinInterval. A later
                // change of QueryMethod does not re-check a stored value.
                outputInterval = MathHelpers.Clamp(value,
                    QueryMethod == QueryMethod.MinInterval ?
                        TimeSpan.FromSeconds(1.0) :
                        TimeSpan.FromSeconds(0.1), TimeSpan.FromDays(1.0));
                NotifyOfPropertyChange(nameof(OutputInterval));
            }
        }

        #endregion

        #region Query Method

        public bool ShowQueryMethodOptions { get; set; }

        /// <summary>
        /// Builds a fresh sequence of four (method, label, explanation) tuples on every
        /// enumeration.
        /// </summary>
        public IEnumerable<Tuple<QueryMethod, string, string>> QueryMethodOptions
        {
            get
            {
                yield return Tuple.Create(
                    QueryMethod.KeyedByDataSource, "Selected DataSource",
                    "Results are output at the exact epoch of the chosen datasource, other observations are interpolated to output a value at that datasource"
                );
                yield return Tuple.Create(
                    QueryMethod.FixedInterval, "Fixed Interval",
                    "Results are output at the specified time interval"
                );
                yield return Tuple.Create(
                    QueryMethod.MinInterval, "Min Interval",
                    "Results are output at the timestamps of the selected data source," +
                    "decimated to the specified minimum interval");
                yield return Tuple.Create(
                    QueryMethod.ManualTimes, "Manual Times",
                    "Manual times are specified");
            }
        }

        public Tuple<QueryMethod, string, string> QueryMethodTuple
        {
            // Looks the current method up by Item1; returns null if the method is none of the four
            // listed.
            get { return QueryMethodOptions.FirstOrDefault(s => s.Item1 == queryMethod); }
            set
            {
                QueryMethod = value.Item1;
                NotifyOfPropertyChange(nameof(QueryMethodTuple));
            }
        }

        private QueryMethod queryMethod;

        public QueryMethod QueryMethod
        {
            get { return queryMethod; }
            // Notifies unconditionally, together with the three visibility flags derived from the
            // method.
            set
            {
                queryMethod = value;
                NotifyOfPropertyChange(nameof(QueryMethod));
                NotifyOfPropertyChange(nameof(ShowKeyedDataSource));
                NotifyOfPropertyChange(nameof(ShowTimeInterval));
                NotifyOfPropertyChange(nameof(ShowFileName));
                // Selecting MinInterval always resets the interval to 1 s, the smallest value that
                // method accepts, even when it was already selected.
                if (queryMethod == QueryMethod.MinInterval)
                {
                    OutputInterval = TimeSpan.FromSeconds(1.0);
                }
            }
        }

        /// <summary>
        /// The key data source matters for KeyedByDataSource and MinInterval, whose output
        /// timestamps follow that source.
        /// </summary>
        public bool ShowKeyedDataSource
        {
            get { return queryMethod == QueryMethod.KeyedByDataSource || queryMethod == QueryMethod.MinInterval; }
        }

        /// <summary>
        /// FixedInterval uses the interval as its step and MinInterval uses it for decimation; the
        /// other methods ignore it.
        /// </summary>
        public bool ShowTimeInterval
        {
            get { return queryMethod == QueryMethod.FixedInterval || queryMethod == QueryMethod.MinInterval; }
        }

        public bool ShowFileName
        {
            get { return queryMethod == QueryMethod.ManualTimes; }
        }

        #endregion

        #region ConfigureItemCommand

        private RelayCommand configureItemCommand;

        public ICommand ConfigureItemCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                return configureItemCommand ?? (configureItemCommand = new RelayCommand(param => ConfigureItem(), param => CanConfigureItem()));
            }
        }

        private void ConfigureItem()
        {
            // Edits the selected formatter in its own dialog and ignores the dialog result. Any
            // edits reach this screen through FormatterChanged and the item's HasChanges.
            DialogHelper.ShowDialog(SelectedItem, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize }
            });
        }

        public bool CanConfigureItem()
        {
            return SelectedItem != null;
        }

        #endregion

        #region ManageTimesCommand

        private RelayCommand manageTimesCommand;

        public ICommand ManageTimesCommand
        {
            get
            {
                return manageTimesCommand ?? (manageTimesCommand = new RelayCommand(param => ManageTimes(), param => CanManageTimes()));
            }
        }

        private void ManageTimes()
        {
            // The dialog edits dataQuery.ManualTimes directly rather than the working copy. The
            // query is therefore notified afterwards whatever the dialog returned.
            DialogHelper.ShowDialog(new ManualTimesViewModel(dataQuery.ManualTimes, DialogButtons.All));
            dataQuery.NotifyChanged();
        }

        public bool CanManageTimes()
        {
            return true;
        }
        #endregion

        #region Data Sources

        /// <summary>
        /// Rebuilds the list from scratch. A candidate must have a DataSource with an
        /// ObservationTypeId whose DataSourceId no formatter in Items uses yet. Without allSources
        /// the entry must also be checked, and a null IsChecked counts as unchecked. For example,
        /// with A checked, B unchecked, and C checked but already in Items, the default lists only
        /// A, while allSources lists A and B.
        /// </summary>
        public void UpdateDataSources(IEnumerable<ArchiveDataSourceTreeViewModel> dataSources, bool allSources = false)
        {
            availableDataSources.Clear();

            if (!allSources)
            {
                // Roots with no entries are skipped; the inner Any only decides whether AddRange
                // is called for that root.
                foreach (var dataSourceRoot in dataSources.Where(s => s.All.Any()))
                {
                    if (dataSourceRoot.All.Any(s => s.IsChecked.GetValueOrDefault() && s.DataSource!=null &&  s.DataSource.ObservationTypeId.HasValue))
                    {
                        availableDataSources.AddRange(

                            dataSourceRoot.All
                                .Where(s => s.IsChecked.GetValueOrDefault() && s.DataSource!=null &&
                                            s.DataSource.ObservationTypeId.HasValue &&
                                            !Items.Select(t => t.Formatter.DataProvider.DataSourceId).Contains(s.DataSource.DataSourceId))
                               .Select(s => s.DataSource));
                    }
                }
            }
            else
            {
                // Same filter as above without the IsChecked requirement.
                foreach (var dataSourceRoot in dataSources.Where(s => s.All.Any()))
                {
                    if (dataSourceRoot.All.Any(s => s.DataSource != null && s.DataSource.ObservationTypeId.HasValue))
                    {
                        availableDataSources.AddRange(

                            dataSourceRoot.All
                                .Where(s => s.DataSource !=null &&
                                            s.DataSource.ObservationTypeId.HasValue &&
                                              !Items.Select(t => t.Formatter.DataProvider.DataSourceId).Contains(s.DataSource.DataSourceId))
                               .Select(s => s.DataSource));
                    }
                }
            }
        }


        #endregion

        #region RemoveCommand
        private RelayCommand removeCommand;

        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new RelayCommand(param => Remove(), param => CanRemove())); }
        }

        public bool CanRemove()
        {
            // Enabled by either a single or a multiple selection. An empty multiple selection
            // still enables it, and Remove then removes nothing.
            return selectedItem != null || selectedItems != null;
        }

        /// <summary>
        /// Removes the selection, then selects the item that slid into the freed position, or the
        /// last item, or none. With [a,b,c,d] and b selected, index 1 leaves [a,c,d] and selects c.
        /// With b and c multi-selected, index 2 (c's position) leaves [a,d]; Count 2 is not above
        /// 2, so d is selected.
        /// </summary>
        public void Remove()
        {
            var index = 0;
            if (selectedItem != null)
            {
                index = Items.IndexOf(selectedItem);
                RemoveHandler(selectedItem);
            }
            else if (selectedItems != null && selectedItems.Any())
            {
                index = Items.IndexOf(selectedItems.Last());

                // Removal changes Items, so the selection is copied first and the loop does not
                // walk a sequence that shrinks under it.
                foreach (var item in SelectedItems.ToArray())
                {
                    RemoveHandler(item);
                }
            }
            // Sources of the removed formatters become available again.
            UpdateDataSources(dataSourceSelectorViewModel.DataSources);
            if (Items.Count() > index)
            {
                SelectedItem = Items.ElementAt(index);
            }
            else
            {
                SelectedItem = Items.LastOrDefault();
            }
        }

        /// <summary>
        /// Does nothing without a selector. Otherwise it clears every formatter and offers all
        /// sources, checked or not. Items is empty at that point, so none are excluded. It then
        /// adds one formatter per source, without a dialog and with full-path headers. A source
        /// whose formatter cannot be created is traced and skipped, and the rest are still added.
        /// </summary>
        public void ResetAndAddAllFormatters()
        {
            if (dataSourceSelectorViewModel != null)
            {
                foreach (var item in Items.ToArray())
                {
                    RemoveHandler(item);
                }

                UpdateDataSources(dataSourceSelectorViewModel.DataSources, true);

                foreach (var dataSource in availableDataSources)
                {
                    try
                    {
                        AddHandler(FormatterVMFromDataSource(dataSource, true));
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                }
            }
        }

        public void SelectFirstPositionSource()
        {
            // Prefers the first Geographic2D item and falls back to the first item. Both go
            // through the setter, so keyFormatterId is updated from them.
            KeyFormatter = Items.OfType<Geographic2DFormatterViewModel>().FirstOrDefault();
            if (keyFormatter == null)
            {
                KeyFormatter = Items.FirstOrDefault();
            }
            // The chosen key only drives the output under KeyedByDataSource. The settings are then
            // written to the query at once rather than left pending.
            QueryMethod = QueryMethod.KeyedByDataSource;
            SaveChanges();

            // Applied after SaveChanges and straight to the query: the first Geographic2DFormatter
            // in the saved query becomes its key, while keyFormatterId keeps the value chosen
            // above.
            Geographic2DFormatter latlon = dataQuery.Formatters.OfType<Geographic2DFormatter>().FirstOrDefault();
            if(latlon != null)
            {
                dataQuery.KeyId = latlon.Id;
            }
        }

        private void RemoveHandler(FormatterViewModel item)
        {
            // Unsubscribing first means a removed view model can no longer reach
            // OnFormatterChanged.
            item.FormatterChanged -= OnFormatterChanged;
            Items.Remove(item);
        }

        #endregion

        #region AddCommand
        private RelayCommand addCommand;

        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new RelayCommand(param => Add(), param => CanAdd())); }
        }

        public bool CanAdd()
        {
            // Mirrors Add, which handles either a single or a multiple source selection.
            return selectedDataSource != null || selectedDataSources != null;
        }

        /// <summary>
        /// A single source opens its new formatter in a dialog and is added only if the dialog
        /// returns true. The formatter then switches to edit-mode title and buttons for later use
        /// through ConfigureItem. A multiple selection adds one formatter per source without any
        /// dialog. Any exception is shown in a message box and skips the refresh of available
        /// sources.
        /// </summary>
        public void Add()
        {
            try
            {
                if (SelectedDataSource != null)
                {
                    var vm = FormatterVMFromDataSource(SelectedDataSource);

                    if (DialogHelper.ShowDialog(vm, null, new Dictionary<string, object>
                        {
                            { "ShowInTaskbar", false },
                            { "ResizeMode", ResizeMode.CanResize }
                        }) == true)
                    {
                        vm.DisplayName = "Edit Formatter";
                        vm.DialogButtons = DialogButtons.All;
                        AddHandler(vm);
                    }
                }
                else if (SelectedDataSources != null)
                {
                    foreach (var dataSource in SelectedDataSources)
                    {
                        AddHandler(FormatterVMFromDataSource(dataSource));
                    }
                }
                // Added sources drop out of the available list because their DataSourceIds are now
                // in Items.
                UpdateDataSources(dataSourceSelectorViewModel.DataSources);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void AddHandler(FormatterViewModel vm)
        {
            // Every item added to Items goes through here, so RemoveHandler always finds a
            // subscription to undo.
            vm.FormatterChanged += OnFormatterChanged;
            Items.Add(vm);
        }

        static FormatterViewModel FormatterVMFromDataSource(DataSource source, bool headerIsFullpath = false)
        {
            // Chains the factories: a data provider for the source, a formatter around that
            // provider, then a view model around that formatter. headerIsFullpath goes to the
            // formatter factory.
            var vm = FormatterViewModelFactory.Create(
                FormatterFactory.Create(
                    QueryDataSourceProviderFactory.Create(source), headerIsFullpath
                )
            );
            vm.DisplayName = "Add Formatter";
            vm.DialogButtons = DialogButtons.OkCancel;
            return vm;
        }
        #endregion

        #region MoveUpCommand
        /// <summary>
        /// Builds a new command on each read rather than caching one. It is enabled only for a
        /// single selected item that is not already at the top.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                return new RelayCommand(param => MoveItemUp(), param => selectedItem != null && CanMoveItemUp(selectedItem));
            }
        }

        void MoveItemUp()
        {
            var item = selectedItem;
            if (item != null)
            {
                MoveItemUp(selectedItem);
                SelectedItem = item;
                // Moving keeps the formatter count equal, so HasChanges relies on this flag to
                // notice a reorder.
                orderChanged = true;
            }
        }
        #endregion

        #region MoveDownCommand
        public ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand(param => MoveItemDown(), param => selectedItem != null && CanMoveItemDown(selectedItem));
            }
        }

        void MoveItemDown()
        {
            var item = selectedItem;
            if (item != null)
            {
                MoveItemDown(selectedItem);
                SelectedItem = item;
                orderChanged = true;
            }
        }
        #endregion

        #region Move item up and down

        public bool CanMoveItemUp(FormatterViewModel item)
        {
            // An item not in Items gets index -1 and cannot move up.
            return Items.IndexOf(item) > 0;
        }

        /// <summary>
        /// Swaps the item with its predecessor through the indexer, so both view models stay in
        /// Items with their subscriptions intact; [a,b,c] with c moved up becomes [a,c,b].
        /// </summary>
        public void MoveItemUp(FormatterViewModel item)
        {
            if (CanMoveItemUp(item))
            {
                var index = Items.IndexOf(item);
                var curItem = Items[index];
                var prevItem = Items[index - 1];

                Items[index - 1] = curItem;
                Items[index] = prevItem;
            }
        }

        public bool CanMoveItemDown(FormatterViewModel item)
        {
            return Items.IndexOf(item) < Items.Count - 1;
        }

        /// <summary>
        /// Swaps the item with its successor; [a,b,c] with a moved down becomes [b,a,c].
        /// </summary>
        public void MoveItemDown(FormatterViewModel item)
        {
            if (CanMoveItemDown(item))
            {
                int index = Items.IndexOf(item);
                var curItem = Items[index];
                var nextItem = Items[index + 1];

                Items[index] = nextItem;
                Items[index + 1] = curItem;
            }
        }

        #endregion
        #region HasChanges

        public override bool HasChanges()
        {
            // Returns at the first difference from the query. The formatter list is checked only
            // by count, per-item HasChanges and the reorder flag, not by comparing which
            // formatters the lists hold.
            if (name != dataQuery.Name) return true;
            if (description != dataQuery.Description) return true;
            if (TimeStampFormat != dataQuery.TimestampFormat) return true;
            if (TimeStampKind != dataQuery.TimestampKind) return true;
            if (Items.Count != dataQuery.Formatters.Count) return true;
            if (keyFormatterId != dataQuery.KeyId) return true;
            if (QueryMethod != dataQuery.Method) return true;
            if (OutputInterval != dataQuery.OutputInterval) return true;
            if (SelectedOutputType != dataQuery.OutputType) return true;

            foreach (var item in Items)
            {
                if (item.HasChanges()) return true;
            }

            if (orderChanged) return true;
            
            return false;
        }

        #endregion

        #region SaveChanges

        /// <summary>
        /// Set for the length of SaveChanges so that FormatterChanged events raised while items
        /// save do not each notify the query. One NotifyChanged is sent at the end instead.
        /// </summary>
        bool saving;

        public override void SaveChanges()
        {
            saving = true;
            if (name != dataQuery.Name) dataQuery.Name = name;
            if (description != dataQuery.Description) dataQuery.Description = description;
            dataQuery.TimestampFormat = TimeStampFormat;
            dataQuery.TimestampKind = TimeStampKind;
            dataQuery.OutputType = SelectedOutputType;
            if (keyFormatterId != dataQuery.KeyId) dataQuery.KeyId = keyFormatterId;
            if (QueryMethod != dataQuery.Method) dataQuery.Method = QueryMethod;
            if (OutputInterval != dataQuery.OutputInterval) dataQuery.OutputInterval = OutputInterval;

            // Every item is saved and gathered first, and only then is the query's list cleared
            // and refilled in Items order, so reordering is written back.
            List<Formatter> newFormatters = new List<Formatter>();
            foreach (var item in Items)
            {
                if (item.HasChanges())
                {
                    item.SaveChanges();
                }
                newFormatters.Add(item.Formatter);
            }

            dataQuery.Formatters.Clear();
            foreach (var item in newFormatters)
            {
                dataQuery.AddColumn(item);
            }

            // The saved order now matches Items, so the reorder no longer counts as a change.
            orderChanged = false;

            dataQuery.NotifyChanged();
            // Refreshes the available sources through the dispatcher's InvokeIfRequired, since the
            // save may change which sources are taken.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                UpdateDataSources(dataSourceSelectorViewModel.DataSources);
            });
            saving = false;
        }
        #endregion

        #region RevertChanges
        public override void RevertChanges()
        {
            if (name != dataQuery.Name) Name = dataQuery.Name;
            if (description != dataQuery.Description) Description = dataQuery.Description;
            SelectedOutputType = dataQuery.OutputType;
            // Taken before Items is rebuilt so the same position can be selected again. A missing
            // selection gives -1, which the clamp below turns into 0.
            var selectedIndex = Items.IndexOf(SelectedItem);
            // Goes through NewTimeStampFormatItem so a saved format missing from the list is
            // appended. An empty saved format leaves the current one in place.
            NewTimeStampFormatItem = dataQuery.TimestampFormat;
            TimeStampKind = dataQuery.TimestampKind;
            while (Items.Any())
            {
                RemoveHandler(Items.First());
            }
            // Each revert builds new view models from the query's formatters, so the old ones are
            // discarded.
            foreach (var item in dataQuery.Formatters)
            {

                AddHandler(FormatterViewModelFactory.Create(item));
            }
            if (Items.Any())
            {
                // Keeps the old position within the new list: a selection at index 5 with 3
                // reloaded formatters selects index 2.
                selectedIndex = MathHelpers.Clamp(selectedIndex, 0, Items.Count - 1);
                SelectedItem = Items.ElementAt(selectedIndex);
            }
            orderChanged = false;
            // Needs the rebuilt Items to find the key by Id. If no item matches, KeyFormatter
            // becomes null while keyFormatterId still holds the query's key. With both at
            // Guid.Empty, as on first load, the branch is skipped and no key is selected.
            if (keyFormatterId != dataQuery.KeyId)
            {
                keyFormatterId = dataQuery.KeyId;
                KeyFormatter = Items.FirstOrDefault(s => s.Formatter.Id == keyFormatterId);
            }
            // Restored before OutputInterval so the interval is clamped against the loaded method.
            // Loading MinInterval first resets the interval to 1 s, and the saved interval then
            // replaces it if different.
            if (QueryMethod != dataQuery.Method)
            {
                QueryMethod = dataQuery.Method;
            }

            if (OutputInterval != dataQuery.OutputInterval)
            {
                OutputInterval = dataQuery.OutputInterval;
            }
            // The selector may be null when none was passed to the constructor.
            if (dataSourceSelectorViewModel != null)
            {
                UpdateDataSources(dataSourceSelectorViewModel.DataSources);
            }
        }

        #endregion

        /// <summary>
        /// Set by the move commands and cleared by SaveChanges and RevertChanges; HasChanges reads
        /// it.
        /// </summary>
        private bool orderChanged;
        private void OnFormatterChanged(object sender, EventArgs e)
        {
            // Outside a save, any formatter edit marks the query as changed.
            if (!saving)
            {
                dataQuery.NotifyChanged();
            }
        }
    }
}
