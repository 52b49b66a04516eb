/*
 * Presents archive sessions and a tree of data sources so a user can pick a time span and a set of
 * sources. Display and selection bounds are not held here: each property reads and writes the
 * IDataSourceSelectorModel and raises a change notification only when the value differs. Check
 * changes from any tree node all feed one SelectionChanged event, and SaveConfig hands the checked
 * source IDs back to the model. Zooming keeps a stack of earlier display ranges. Zoom in narrows
 * the display to the current selection, while zoom out or reset goes back to an earlier range or
 * the full session range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.ViewModels;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    /// <summary>
    ///     View model for the DataSourceSelector. Wraps a Model object
    ///     to add framework functionality for the UI.
    /// </summary>
    public class DataSourceSelectorViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Sole storage for all four time bounds; the properties below read and write it directly,
        /// so the model always holds the current values.
        /// </summary>
        private readonly IDataSourceSelectorModel model;

        private bool isEnabled;

        private bool showCurrentTimePosition;

        // View properties
        private double currentTimePosition;
        private DelegateCommand zoomInCommand;
        private DelegateCommand zoomOutCommand;
        private DelegateCommand resetZoomCommand;
        /// <summary>
        /// Display ranges that were showing before each zoom in, newest on top; whether it is empty
        /// decides if zoom out and reset are offered.
        /// </summary>
        private readonly Stack<TimePeriod> zoomStack;

        private readonly IEnumerable<HierarchyBuilder<DataSource>.Item> dataSourceItems;

        // List of data source IDs a user is allowed to select
        private readonly IEnumerable<Guid> selectableDataSourceIds;

        #endregion

        #region Constructors

        /// <summary>
        /// A null selectableDataSourceIds means every source may be selected; sessions and tree
        /// items are loaded once here and the private setters are not used again.
        /// </summary>
        public DataSourceSelectorViewModel(IDataSourceSelectorModel model,
            IEnumerable<HierarchyBuilder<DataSource>.Item> dataSourceItems,
            IEnumerable<Guid> selectableDataSourceIds = null)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (dataSourceItems == null)
            {
                throw new ArgumentNullException("dataSources");
            }

            this.model = model;

            zoomStack = new Stack<TimePeriod>();
            this.dataSourceItems = dataSourceItems;
            this.selectableDataSourceIds = selectableDataSourceIds;
            
            // Load Sessions
            var sessions = model.GetSessions().ToList();
            Sessions = sessions;

            // Load Data Sources
            var dataSources = new List<TimePeriodDataSourceTreeViewModel>();
            // Turned into an array once so each tree item checks the same list; it stays null when
            // no restriction was given.
            var selectableDataSourceIdsArray = selectableDataSourceIds?.ToArray();
            foreach (var item in this.dataSourceItems)
            {
                // A source starts checked when the model has no saved selection (null) or its ID
                // is in that selection. It starts enabled when there is no restriction list or its
                // ID is in that list.
                var dataSourceViewModel = new TimePeriodDataSourceTreeViewModel(item, model, selectableDataSourceIdsArray)
                {
                    IsChecked = model.SelectedDataSourceIds == null || model.SelectedDataSourceIds.Contains(item.Value.DataSourceId),
                    IsEnabled = selectableDataSourceIdsArray == null || selectableDataSourceIdsArray.Contains(item.Value.DataSourceId)
                };

                dataSourceViewModel.Initialize();
                // Listening to both events means a change to a root's own check state or to any
                // descendant's reaches SelectionChanged.
                dataSourceViewModel.PropertyChanged += OnDataSourcePropertyChanged;
                dataSourceViewModel.ChildSelectionChanged += OnDataSourceChildSelectionChanged;

                dataSources.Add(dataSourceViewModel);
            }

            DataSources = dataSources;

            // Saved bounds are captured before the lines below overwrite the model with the full
            // session range; after that they could not be read back.
            var displayStart = model.DisplayStart;
            var displayEnd = model.DisplayEnd;
            var selectionStart = model.SelectedStart;
            var selectionEnd = model.SelectedEnd;

            if (sessions.Any())
            {
                // The full range runs from the earliest session start to the latest session end;
                // e.g. sessions 08:00–10:00 and 09:00–12:00 give 08:00 to 12:00.
                Minumum = sessions.OrderBy(s => s.Start).First().Start;
                Maximum = sessions.OrderByDescending(s => s.End).First().End;
                DisplayStart = Minumum;
                DisplayEnd = Maximum;
                SelectedStart = DisplayStart;
                SelectedEnd = DisplayEnd;

                // A saved view is restored only when all four bounds were set, with
                // DateTime.MinValue marking an unset one. With no sessions, nothing is touched and
                // the model keeps what it held.
                if ((displayStart != DateTime.MinValue) && (displayEnd != DateTime.MinValue) &&
                    (selectionStart != DateTime.MinValue) && (selectionEnd != DateTime.MinValue))
                {
                    // Restoring replays a zoom. The saved display range becomes the selection, and
                    // ZoomIn pushes the full range onto the stack so zoom out returns to it. The
                    // saved selection is then put back inside the new display.
                    SelectedStart = displayStart;
                    SelectedEnd = displayEnd;
                    ZoomIn();
                    SelectedStart = selectionStart;
                    SelectedEnd = selectionEnd;
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Saves the data source selection config via the model
        /// </summary>
        public void SaveConfig()
        {
            // Walks every node of each root's hierarchy through All and collects each ID whose
            // check state is anything other than false; the list, possibly empty, goes to
            // model.Save.
            var selectedDataSources = new List<Guid>();

            foreach (var dataSourceViewModel in DataSources)
            {
                foreach (var childDataSourceViewModel in dataSourceViewModel.All)
                {
                    if (childDataSourceViewModel.IsChecked != false)
                    {
                        selectedDataSources.Add(childDataSourceViewModel.DataSource.DataSourceId);
                    }
                }
            }

            model.Save(selectedDataSources);
        }

        public IEnumerable<TimePeriod> Sessions { get; private set;}

        public IEnumerable<ArchiveDataSourceTreeViewModel> DataSources { get; private set; }

        public DateTime Minumum { get; private set;}

        public DateTime Maximum { get; private set;}

        public DateTime DisplayStart
        {
            get
            {
                return model.DisplayStart;
            }

            set
            {
                // Setting the same value again does nothing, so bindings get no needless change
                // notification.
                if (value == model.DisplayStart)
                {
                    return;
                }

                model.DisplayStart = value;
                RaisePropertyChanged("DisplayStart");
            }
        }

        public DateTime DisplayEnd
        {
            get
            {
                return model.DisplayEnd;
            }

            set
            {
                if (value == model.DisplayEnd)
                {
                    return;
                }

                model.DisplayEnd = value;
                RaisePropertyChanged("DisplayEnd");
            }
        }

        public DateTime SelectedStart
        {
            get
            {
                return model.SelectedStart;
            }

            set
            {
                if (value == model.SelectedStart)
                {
                    return;
                }

                model.SelectedStart = value;
                RaisePropertyChanged("SelectedStart");
            }
        }

        public string StartUtcLocalToolTip
        {
            get
            {
                // Built on every read, so it follows the current
                // DateTimePreferences.DateTimeKindDisplay setting.
                return string.Format("Select the start time ({0} time)", DateTimePreferences.DateTimeKindDisplay.ToString());
            }
        }

        public DateTime SelectedEnd
        {
            get
            {
                return model.SelectedEnd;
            }

            set
            {
                if (value == model.SelectedEnd)
                {
                    return;
                }

                model.SelectedEnd = value;
                RaisePropertyChanged("SelectedEnd");
            }
        }

        public string EndUtcLocalToolTip
        {
            get
            {
                return string.Format("Select the end time ({0} time)", DateTimePreferences.DateTimeKindDisplay.ToString());
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                if (value == isEnabled)
                {
                    return;
                }

                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public bool ShowCurrentTimePosition
        {
            get
            {
                return showCurrentTimePosition;
            }

            set
            {
                if (value == showCurrentTimePosition)
                {
                    return;
                }

                showCurrentTimePosition = value;
                RaisePropertyChanged("ShowCurrentTimePosition");
            }
        }

        public double CurrentTimePosition
        {
            get
            {
                return currentTimePosition;
            }

            set
            {
                // Only a difference smaller than double.Epsilon, in effect an identical value, is
                // skipped.
                if (Math.Abs(value - currentTimePosition) < double.Epsilon)
                {
                    return;
                }

                currentTimePosition = value;
                RaisePropertyChanged("CurrentTimePosition");
            }
        }

        public ICommand ZoomInCommand
        {
            get
            {
                // Built on first read and cached in its field, pairing the action with its
                // can-execute check.
                return zoomInCommand ?? (zoomInCommand = new DelegateCommand(ZoomIn, CanZoomIn));
            }
        }

        public ICommand ZoomOutCommand
        {
            get
            {
                return zoomOutCommand ?? (zoomOutCommand = new DelegateCommand(ZoomOut, CanZoomOut));
            }
        }

        public ICommand ResetZoomCommand
        {
            get
            {
                return resetZoomCommand ?? (resetZoomCommand = new DelegateCommand(ResetZoom, CanResetZoom));
            }
        }

        #endregion

        #region Events

        // Selection refers to the selected data sources, not the (start/end) selection
        public event EventHandler SelectionChanged;
        public event EventHandler Zoomed;

        private void NotifySelectionChanged()
        {
            // Copying the delegate to a local stops a handler removed between the null check and
            // the call from causing a null invocation.
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property of a tree node are ignored.
            if (e.PropertyName != "IsChecked")
            {
                return;
            }

            // Only notify on IsChecked state
            NotifySelectionChanged();
        }

        private void OnDataSourceChildSelectionChanged(object sender, EventArgs e)
        {
            NotifySelectionChanged();
        }


        #endregion

        #region Zooming

        private void ZoomIn()
        {
            // Example: display 08:00–12:00 with selection 09:00–10:00 pushes 08:00–12:00, sets the
            // display to 09:00–10:00 and widens the selection to match it.
            zoomStack.Push(new TimePeriod(DisplayStart, DisplayEnd, null, null));

            // The display moves first because the selection is then copied from the new display.
            DisplayStart = SelectedStart;
            DisplayEnd = SelectedEnd;
            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            // Raised after the model already holds the new bounds, so listeners can read them
            // back.
            if (Zoomed != null)
            {
                Zoomed(this,EventArgs.Empty);
            }
        }

        private bool CanZoomIn()
        {
            return true;
        }

        private void ZoomOut()
        {
            // Needs a non-empty stack, which is what CanZoomOut reports.
            var previous = zoomStack.Pop();

            DisplayStart = previous.Start;
            DisplayEnd = previous.End;
            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            if (Zoomed != null)
            {
                Zoomed(this,EventArgs.Empty);
            }
        }

        private bool CanZoomOut()
        {
            return zoomStack.Any();
        }

        private void ResetZoom()
        {
            // Drops all zoom history and returns to the full session span computed in the
            // constructor, with the selection matching it.
            zoomStack.Clear();

            DisplayStart = Minumum;
            DisplayEnd = Maximum;
            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            if (Zoomed != null)
            {
                Zoomed(this,EventArgs.Empty);
            }
        }

        private bool CanResetZoom()
        {
            return zoomStack.Any();
        }

        #endregion
    }
}
