/*
 * Shows one page of stored alarm events at a time and lets supervisors acknowledge them. The
 * database service's events drive refreshes: Loaded and Unloaded attach and detach the
 * AlarmEventsUpdated handler, and each update, filter toggle or page move goes through
 * UpdateFromDatabase. That method picks the query by ShowAll, reloads AlarmEvents and the result
 * count through the application dispatcher, then recomputes the page count and message. Page, the
 * fixed page size and NumberOfResults together set the query offset and the page count.
 * Acknowledge, next page and previous page are lazily created relay commands whose can-execute
 * checks read the current selection and page.
 */
using Caliburn.Micro;
using Infragistics.Windows.DataPresenter;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Alarm.ViewModels
{
    internal sealed class AlarmConsoleViewModel : Tool
    {

        private readonly AlarmService alarmService;
        private readonly IAlarmDatabaseService alarmDatabaseService;

        /// <summary>
        /// Page size shared by both queries, the offset calculation and the page count, so changing
        /// it changes all three together.
        /// </summary>
        private readonly int ResultsToDisplayPerPage = 30;
        private bool showAll;
        private AlarmEventViewModel selectedEvent;
        private int page;
        private string numberOfPagesMessage;
        private int numberOfResults;
        /// <summary>
        /// Multi-selection from the grid; the two selection setters keep it and selectedEvent from
        /// both being set at once.
        /// </summary>
        private IEnumerable<AlarmEventViewModel> selectedEvents;

        public AlarmConsoleViewModel(AlarmService alarmService, IAlarmDatabaseService alarmDatabaseService)
        {
            DisplayName = Strings.AlarmConsole;
            this.alarmService = alarmService;
            this.alarmDatabaseService = alarmDatabaseService;

            AlarmEvents = new AddRangeObservableCollection<AlarmEventViewModel>();

            // These two handlers stay attached until the screen closes, so the console follows the
            // database being opened or closed while it exists.
            alarmDatabaseService.Loaded += OnLoaded;
            alarmDatabaseService.Unloaded += OnUnloaded;

            showAll = false;
            Page = 1;

            // If the database is already open, Loaded will not be raised for it, so the update
            // handler is attached and the first query is run here instead.
            if (alarmDatabaseService.IsLoaded)
            {
                alarmDatabaseService.AlarmEventsUpdated += OnAlarmEventsUpdated;
                UpdateFromDatabase();
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    // Moves to the last page; Math.Max keeps Page at 1 when there are no results
                    // and NumberOfPages is 0.
                    Page = Math.Max(1, NumberOfPages);
                });
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Only a real close detaches the handlers; a plain deactivation keeps them so the
            // console stays current while hidden.
            if (close)
            {
                alarmDatabaseService.AlarmEventsUpdated -= OnAlarmEventsUpdated;
                alarmDatabaseService.Loaded -= OnLoaded;
                alarmDatabaseService.Unloaded -= OnUnloaded;
            }
        }

        private void OnAlarmEventsUpdated(object sender, EventArgs e)
        {
            UpdateFromDatabase();
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            alarmDatabaseService.AlarmEventsUpdated += OnAlarmEventsUpdated;
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            alarmDatabaseService.AlarmEventsUpdated -= OnAlarmEventsUpdated;
        }

        /// <summary>
        /// Loads the current page for the active filter and then refreshes the page count and
        /// message; a database that is not loaded, or any other exception, is only written to the
        /// trace output, leaving the shown events and counts as they were.
        /// </summary>
        private void UpdateFromDatabase()
        {
            try
            {
                if (!alarmDatabaseService.IsLoaded)
                {
                   throw new Exception("Alarm Database is not loaded");
                }

                if (ShowAll)
                {
                    UpdateWithAllData();
                }
                else
                {
                    UpdateWithNonAcknowledgedAndClearedData();
                }

                UpdateMessage();
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Error Updating alarms events from database: " + exception.Message); 
            }
        }

        private void UpdateWithAllData()
        {
            // The collection reset and the count query run inside the dispatcher callback, because
            // AlarmEvents is bound to the view.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                AlarmEvents.Reset(alarmDatabaseService.GetAlarmEvents(GetQueryOffset(), ResultsToDisplayPerPage).VMs(alarmService));
                NumberOfResults = alarmDatabaseService.NumberOfAlarmEvents();
            });
        }

        private void UpdateWithNonAcknowledgedAndClearedData()
        {
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                // Same as the full query but limited to events the service reports as not
                // acknowledged or cleared; the count comes from the matching count query so paging
                // follows the filter.
                AlarmEvents.Reset(alarmDatabaseService.GetNotAcknowledgedOrClearedAlarmEvents(GetQueryOffset(), ResultsToDisplayPerPage).VMs(alarmService));
                NumberOfResults = alarmDatabaseService.NumberOfNotAckOrClearedAlarmEvents();
            });
        }

        private void UpdateMessage()
        {
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                // Example: 61 results at 30 per page gives ceiling(2.03) = 3 pages; 0 results
                // gives 0 pages.
                NumberOfPages = (int) Math.Ceiling(NumberOfResults / (double) ResultsToDisplayPerPage);
                NumberOfPagesMessage = GetNumberOfPagesMessage();
                NotifyOfPropertyChange(() => ResultsPerPageMessage);
            });
        }

        private int GetQueryOffset()
        {
            // Page is 1-based: page 1 starts at offset 0, page 3 at (3 - 1) * 30 = 60.
            return (Page - 1) * ResultsToDisplayPerPage;
        }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        public AddRangeObservableCollection<AlarmEventViewModel> AlarmEvents { get; set; }

        public bool ShowAll
        {
            get { return showAll; }
            set
            {
                showAll = value;
                // The filter change reloads from the current Page; Page itself is not reset.
                UpdateFromDatabase();
                NotifyOfPropertyChange("ShowAll");
            }
        }

        public AlarmEventViewModel SelectedEvent
        {
            get { return selectedEvent; }
            set
            {
                selectedEvent = value;
                if (selectedEvent != null)
                {
                    // Choosing a single event drops any multi-selection, so the commands act on
                    // only one of the two.
                    SelectedEvents = null;
                }
                NotifyOfPropertyChange("SelectedEvent");
            }
        }

        public int Page
        {
            get { return page; }
            // Private so Page changes only through the constructor and the page commands.
            private set
            {
                page = value;
                NotifyOfPropertyChange("Page");
            }
        }

        public string NumberOfPagesMessage
        {
            get { return numberOfPagesMessage; }
            set
            {
                numberOfPagesMessage = value;
                NotifyOfPropertyChange("NumberOfPagesMessage");
            }
        }

        public string GetNumberOfPagesMessage()
        {
            return $"Pg. {Page} of {NumberOfPages}";
        }

        public int NumberOfPages { get; set; }

        public int NumberOfResults
        {
            get { return numberOfResults; }
            set
            {
                numberOfResults = value;
                NotifyOfPropertyChange("NumberOfResults");
            }
        }

        public string ResultsPerPageMessage => $"({NumberOfResults} total)in.";

        public IEnumerable<AlarmEventViewModel> SelectedEvents
        {
            get { return selectedEvents; }
            set
            {
                selectedEvents = value;
                if (selectedEvents != null)
                {
                    // Writes the backing field directly, so no SelectedEvent change notification
                    // is raised here.
                    selectedEvent = null;
                }
            }
        }

        public string TimeStampLabel => $"Date/Time ({DateTimePreferences.DateTimeKindDisplay})";
        public string AcklowlegedTimeLabel => $"Acknowledged Time ({DateTimePreferences.DateTimeKindDisplay})";
        public string ClearedTimeLabel => $"Cleared Time ({DateTimePreferences.DateTimeKindDisplay})";

        #region AcknowledgeCommand

        private RelayCommand acknowledgeCommand;

        public ICommand AcknowledgeCommand
        {
            get
            {
                // Created on first access and then reused; the can-execute lambda re-reads the
                // selection and supervisor rights each time it is evaluated.
                return acknowledgeCommand ??
                       (acknowledgeCommand = new RelayCommand(param => Acknowledge(), param => CanAcknowledge()));
            }
        }

        private void Acknowledge()
        {
            if (!Confirm())
            {
                return;
            }

            // A single selection takes precedence; the multi-selection path runs only when
            // SelectedEvent is not an unacknowledged event.
            if (HasSingle())
            {
                AcknowledgeItem(SelectedEvent);
            }
            else if (HasMultiple())
            {
                // Already acknowledged events are skipped, and ToList takes a snapshot of the
                // selection before the acknowledgements start.
                SelectedEvents.Where(s => !s.IsAcknowledged).ToList().ForEach(AcknowledgeItem);
            }
        }

        private bool Confirm()
        {
            return MessageBox.Show("Are you sure you wish to acknowledge the selected alarm " + PluralizeAlarmEvents() + "?",
                                   "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private string PluralizeAlarmEvents()
        {
            if (HasSingle())
            {
                return "event";
            }
            return "events";
        }

        /// <summary>
        /// Each item is handled on its own, so a failure shows an error box for that event and the
        /// loop in Acknowledge moves on to the next one.
        /// </summary>
        private void AcknowledgeItem( AlarmEventViewModel item)
        {
            try
            {
                if (!alarmDatabaseService.IsLoaded)
                {
                    throw new Exception("Alarm Database is not loaded");
                }

                alarmDatabaseService.AcknowledgeAlarmEvent(item.AlarmEvent.Id.GetItemGuid(), true);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanAcknowledge()
        {
            // Needs both an unacknowledged selection and the supervisor flag from Common.Security.
            return AnySelected() && Common.Security.IsSupervisor;
        }

        private bool AnySelected()
        {
            return HasSingle() || HasMultiple();
        }

        private bool HasSingle()
        {
            // An event already acknowledged counts as no selection, which also disables the
            // command.
            return SelectedEvent != null && !SelectedEvent.IsAcknowledged;
        }

        private bool HasMultiple()
        {
            if (SelectedEvents != null)
            {
                return SelectedEvents.Any(s => !s.IsAcknowledged);
            }
            return false;
        }

        #endregion

        #region NextPageCommand

        private RelayCommand nextPageCommand;

        public ICommand NextPageCommand
        {
            get
            {
                if (nextPageCommand == null)
                {
                    nextPageCommand = new RelayCommand(param => NextPage(), param => CanNextPage());
                }
                return nextPageCommand;
            }
        }

        private void NextPage()
        {
            // No bound check here; CanNextPage gates the command so Page stays within
            // NumberOfPages.
            Page++;
            UpdateFromDatabase();
        }

        public bool CanNextPage()
        {
            return Page < NumberOfPages;
        }

        #endregion

        #region PreviousPageCommand

        private RelayCommand previousPageCommand;

        public ICommand PreviousPageCommand
        {
            get
            {
                if (previousPageCommand == null)
                {
                    previousPageCommand = new RelayCommand(param => PreviousPage(), param => CanPreviousPage());
                }
                return previousPageCommand;
            }
        }

        private void PreviousPage()
        {
            Page--;
            UpdateFromDatabase();
        }

        public bool CanPreviousPage()
        {
            // Keeps Page from going below 1 through this command.
            return Page > 1;
        }

        #endregion
    }

    internal static class AlarmEventExtentions
    {
        /// <summary>
        /// Deferred Select: a new AlarmEventViewModel is built for each event every time the
        /// returned sequence is enumerated.
        /// </summary>
        public static IEnumerable<AlarmEventViewModel> VMs(this IEnumerable<AlarmEvent> events, AlarmService service)
        {
            return events.Select(s=>new AlarmEventViewModel(s, service));
        }
    }
}
