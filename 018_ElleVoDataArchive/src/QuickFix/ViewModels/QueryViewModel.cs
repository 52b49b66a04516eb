/*
 * Screen for choosing data sources across a set of sessions, configuring a DataQuery and running
 * it into a results view. Sessions must be set before Initialize or ReIinitialize, because
 * InitializeSelector scans them for the available time span and for the union of their data
 * sources. It then builds the hierarchical selector through the dispatcher and hands it to the
 * query configuration view model. RunQueryAsync saves pending edits, runs the query once per
 * session behind a cancellable progress window, merges each later session's results into the first
 * session's results, and shows them. Pending edits are tracked by dataSelectedChanged together
 * with the configuration view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.Query.Formatters.ViewModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.Query.ViewModels;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Attributes.Models;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class QueryViewModel : SaveableScreen
    {
        private readonly IDataManager dataManager;
        private readonly DataQuery localDataQuery;

        private DateTime minAvailableUtc;
        private DateTime maxAvailableUtc;

        private DateTime queryStartUtc;
        private DateTime queryEndUtc;

        private IEnumerable<HierarchyBuilder<DataSource>.Item> items;
        private IDataSourceSelectorModel dataSourceSelectorModel;
        private bool dataSelectedChanged;
        private bool showQueryResults;
        private bool showCloseResultsButton;

        private DataSourceSelectorViewModel dataSourceSelector;
        private DataQueryConfigurationViewModel localDataQueryVm;
        private DataQueryResultsViewModel results;

        public QueryViewModel(IDataManager manager, DataQuery localDataQuery, bool showQueryMethodOptions, DialogButtons buttons = DialogButtons.Close | DialogButtons.Ok)
            : base(buttons)
        {
            dataManager = manager;

            this.localDataQuery = localDataQuery;

            // DataSourceSelector is still null at this point. InitializeSelector later gives this
            // view model the real selector once it has been built.
            localDataQueryVm = new DataQueryConfigurationViewModel(localDataQuery, DataSourceSelector, DialogButtons.None)
            {
                ShowQueryMethodOptions = showQueryMethodOptions
            };
        }

        public DataSourceSelectorViewModel DataSourceSelector
        {
            get => dataSourceSelector;
            set
            {
                // Unsubscribing from the old selector stops a replaced or disposed selector from
                // still marking this screen as changed.
                if (dataSourceSelector != null)
                {
                    dataSourceSelector.SelectionChanged -= OnSelectionChanged;
                }

                dataSourceSelector = value;

                if (dataSourceSelector != null)
                {
                    dataSourceSelector.SelectionChanged += OnSelectionChanged;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Any selection change marks the screen dirty until SaveChanges or RevertChanges clears
        /// the flag.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            dataSelectedChanged = true;
        }

        public DataQueryConfigurationViewModel LocalDataQueryVm
        {
            get => localDataQueryVm;
            set
            {
                localDataQueryVm = value; 
                NotifyOfPropertyChange();
            }
        }

        public bool ShowQueryResults
        {
            get => showQueryResults;
            set
            {
                if (value == showQueryResults)
                {
                    return;
                }

                showQueryResults = value;
                NotifyOfPropertyChange();
            }
        }

        public DataQueryResultsViewModel Results
        {
            get => results;
            set
            {
                results = value;
                NotifyOfPropertyChange();
            }
        }

        public bool ShowCloseResultsButton
        {
            get => showCloseResultsButton;
            set
            {
                showCloseResultsButton = value;
                NotifyOfPropertyChange();
            }
        }

        public void Initialize()
        {
            InitializeSelector();
        }

        /// <summary>
        /// Disposes the current selector and drops it, then rebuilds it from the current Sessions
        /// through the application dispatcher.
        /// </summary>
        public void ReIinitialize()
        {
            DataSourceSelector?.Dispose();
            DataSourceSelector = null;
            Application.Current.Dispatcher.InvokeIfRequired(InitializeSelector);
        }

        public void SetupBasicQuery()
        {
            // Resets the formatters and picks the first position source on the configuration view
            // model, through the dispatcher.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                LocalDataQueryVm.ResetAndAddAllFormatters();
                LocalDataQueryVm.SelectFirstPositionSource();
            });
        }

        public IList<Session> Sessions { get; set; }

        private void InitializeSelector()
        {
            // Starting from the extremes means the first session replaces both bounds. With no
            // sessions the range stays MaxValue to MinValue. Example: sessions from 10:00 to 11:00
            // and from 09:30 to 10:15 give a range of 09:30 to 11:00.
            minAvailableUtc = DateTime.MaxValue;
            maxAvailableUtc = DateTime.MinValue; ;

            var sources = new Dictionary<Guid, DataSource>();
            foreach (var session in Sessions)
            {
                // SpecifyKind relabels the stored time as UTC without shifting it, so the
                // comparisons and the later display conversion treat it as UTC.
                var sessionStart = DateTime.SpecifyKind(session.UtcStartTime, DateTimeKind.Utc);
                if (sessionStart < minAvailableUtc)
                {
                    minAvailableUtc = sessionStart;
                }

                var sessionEnd = DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc);
                if (sessionEnd > maxAvailableUtc)
                {
                    maxAvailableUtc = sessionEnd;
                }

                foreach (var i in dataManager.GetDataSources(session))
                {
                    // Keyed by DataSourceId, so a source that appears in several sessions is kept
                    // once, and the instance from the last such session wins.
                    sources[i.DataSourceId] = i;
                }
            }

            // Parents are linked by DataSourceId. A source with no Parent uses Guid.Empty as its
            // parent key.
            items = HierarchyBuilder<DataSource>.BuildHierarchy(sources.Values.ToList(), i => i.DataSourceId, i => i.Parent?.DataSourceId ?? Guid.Empty);

            // Goes through the private setters so that the display-time properties are notified.
            QueryStartUtc = minAvailableUtc;
            QueryEndUtc = maxAvailableUtc;

            dataSourceSelectorModel = new OnDemandDataSourceSelectorModel(Sessions, "dataQuery");

            // The selector is created and wired through the dispatcher. The configuration view
            // model is then pointed at it, replacing the null it got at construction.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                DataSourceSelector = new DataSourceSelectorViewModel(dataSourceSelectorModel, items)
                {
                    IsEnabled = true
                };

                if (LocalDataQueryVm != null)
                {
                    LocalDataQueryVm.DataSourceSelectorViewModel = DataSourceSelector;
                }
            });
        }

        private DateTime QueryStartUtc
        {
            get => queryStartUtc;
            set
            {
                if (value == queryStartUtc)
                {
                    return;
                }

                queryStartUtc = value;
                NotifyOfPropertyChange(() => QueryStartDisplayTime);
            }
        }

        public DateTime QueryStartDisplayTime
        {
            get => DateTimePreferences.ToDisplayKind(QueryStartUtc);
            // The entered value is treated as being in the configured display kind and is
            // converted to UTC for storage; if that kind is already Utc, the value is stored
            // unchanged. This setter writes the field directly, so it raises no notification.
            set => queryStartUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
        }

        private DateTime QueryEndUtc
        {
            get => queryEndUtc;
            set
            {
                if (value == queryEndUtc)
                {
                    return;
                }

                queryEndUtc = value;
                NotifyOfPropertyChange(() => QueryEndDisplayTime);
            }
        }

        public DateTime QueryEndDisplayTime
        {
            get => DateTimePreferences.ToDisplayKind(QueryEndUtc);
            // Same conversion as QueryStartDisplayTime, applied to the end of the range.
            set => queryEndUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
        }

        /// <summary>
        /// Each read of this property creates a new command, with CanRunQuery as its check.
        /// </summary>
        public ICommand RunQueryCommand => new AsyncDelegateCommand(RunQueryAsync, CanRunQuery);

        public bool CanRunQuery()
        {
            return localDataQuery != null && LocalDataQueryVm.Items.Any() && localDataQuery.CanRun();
        }

        public async Task RunQueryAsync()
        {
            try
            {
                // Pending selector and configuration edits are committed first so the query runs
                // on them.
                DataSourceSelector.SaveConfig();
                LocalDataQueryVm.SaveChanges();

                // Checked again after saving, so a configuration that became unrunnable when saved
                // stops here; this return skips the RevertChanges at the end.
                if (!CanRunQuery())
                {
                    return;
                }

                // The progress dialog's CancelCommand and every per-session query share this token
                // source, so one cancel stops the whole run. It is disposed when the run ends.
                using (var cancellationTokenSource = new CancellationTokenSource())
                {
                    // Old results are cleared first, so a failed run leaves no stale rows on
                    // screen.
                    Results = null;
                    
                    var cancellationToken = cancellationTokenSource.Token;
                    var statusCommand = new CancelCommand(cancellationTokenSource);
                    var progressVM = new ProgressDialogViewModel(cancellationToken, statusCommand) { DisplayName = "Start Query" };

                    try
                    {
                        var windowMgr = IoC.Get<IWindowManager>();
                        // The progress window opens with no taskbar entry and cannot be resized.
                        Application.Current.Dispatcher.InvokeIfRequired(() => windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object>
                        {
                            { "ShowInTaskbar", false },
                            { "ResizeMode", ResizeMode.NoResize }
                        }));

                        ShowQueryResults = true;

                        IDataQueryResults tempResults = null;
                        // Headers from every session are gathered up front so each per-session
                        // query gets the same header set, and a duplicate header counts once.
                        HashSet<string> attributeHeaders = new HashSet<string>();
                        foreach (var session in Sessions)
                        {
                            // A session description that cannot be parsed only loses its own
                            // headers; the other sessions still contribute theirs.
                            try
                            {
                                foreach (var attribute in session.Description.FromDbToFixAttribute())
                                {
                                    attributeHeaders.Add(attribute.Header);
                                }
                            }
                            catch
                            {
                                // ignore when cannot parse
                            }
                        }

                        // One data service serves all sessions and is disposed after the last one.
                        using (var dataService = dataManager.CreateDataService())
                        {
                            Int32 idx = 0;
                            foreach (Session session in Sessions.ToList())
                            {
                                // The first session runs on localDataQuery itself, and its results
                                // become the accumulator. Each later session runs a fresh
                                // DataQuery copying KeyId, Method and the formatters, and its
                                // results are merged in through AddToFormatters. With three
                                // sessions, one result set is built and two are merged into it.
                                if (idx == 0)
                                {
                                    var queryResults = await localDataQuery.RunQueryAsync(
                                        dataService,
                                        session,
                                        progressVM.Progress,
                                        cancellationToken,
                                        attributeHeaders);
                                    tempResults = queryResults;
                                }
                                else
                                {
                                    var queryTemp = new DataQuery
                                    {
                                        KeyId = localDataQuery.KeyId,
                                        Method = localDataQuery.Method
                                    };
                                    queryTemp.SetFormatters(localDataQuery.Formatters);
                                    var queryResults = await queryTemp.RunQueryAsync(
                                        dataService,
                                        session,
                                        progressVM.Progress,
                                        cancellationToken,
                                        attributeHeaders);
                                    tempResults.AddToFormatters(queryResults);
                                }
                                idx++;
                            }
                        }

                        progressVM.Progress.Report("Completed Query and Interpolation - Start Formatting");


                        // When no results object was produced, the user is told and the method
                        // returns. The finally block still closes the progress window, but
                        // RevertChanges is skipped.
                        if (tempResults == null)
                        {
                            MessageBox.Show("No Data to show", "Query Complete");
                            return;
                        }

                        Application.Current.Dispatcher.InvokeIfRequired(() =>
                        {
                            // The results view model is created and filled through the dispatcher,
                            // with the data manager deciding whether session names appear in rows.
                            Results = new DataQueryResultsViewModel(tempResults, dataManager.ShowSessionNameInResult);
                            Results.PopulateRows();
                        });
                        progressVM.Progress.Report("Formatting Complete");
                        // TryClose runs here and again in finally, so the window is closed on
                        // every path out of this block, including errors and cancellation.
                        progressVM.TryClose();
                    }
                    catch (Exception e)
                    {
                        // GetBaseException shows the innermost exception's message, so an error
                        // wrapped on its way out of the awaited calls is reported in its own
                        // words.
                        MessageBox.Show(e.GetBaseException().Message);
                    }
                    finally
                    {
                        progressVM.TryClose();
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures from saving the configuration or creating the cancellation and
                // progress objects, which happen outside the inner handler.
                MessageBox.Show(e.GetBaseException().Message);
            }

            // Reached after the query finishes or after an error is shown, but not after the early
            // returns for an unrunnable query or missing results.
            RevertChanges();
        }

        public ICommand CloseQueryResultsCommand => new DelegateCommand(CloseQueryResults);

        private void CloseQueryResults()
        {
            ShowQueryResults = false;
        }

        public override bool HasChanges()
        {
            // A pending data-source selection change counts as a change even when the query
            // configuration is unchanged.
            if (dataSelectedChanged)
            {
                return true;
            }

            return LocalDataQueryVm.HasChanges();
        }

        public override void SaveChanges()
        {
            // The selector config is saved before the query configuration, and dataManager.Save is
            // called last.
            DataSourceSelector.SaveConfig();
            dataSelectedChanged = false;
            LocalDataQueryVm.SaveChanges();
            dataManager.Save();
        }

        public override void RevertChanges()
        {
            // Clears the selection flag and reverts the configuration view model; no method is
            // called on the selector itself.
            dataSelectedChanged = false;
            LocalDataQueryVm.RevertChanges();
        }
    }
}
