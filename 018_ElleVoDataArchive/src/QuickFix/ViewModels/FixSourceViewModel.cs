/*
 * A Caliburn.Micro screen that lists, reports on, archives, edits and exports the quick fixes
 * stored for one fix source, using a DataArchiveContext it owns for its lifetime. Create opens the
 * context. OnActivate reads the earliest and latest fix times into MinTime and MaxTime and resets
 * the query window to that range. RefreshCommand then loads the fixes inside the window into
 * Fixes. Selection is either one SelectedFix or a multi-selection in SelectedFixes, and the two
 * are kept mutually exclusive; the report, archive and export actions act on whichever is set. The
 * context is disposed when the screen closes.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.DataArchive.QuickFix.Views;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.Framework.Views;
using ElleVo.Modules.Menu.Models;
using ElleVo.NavViewCore.Attributes.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Framework.ViewModels;
using MenuItem = ElleVo.Modules.Menu.Models.MenuItem;
#endregion

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixSourceViewModel : Screen
    {
        /// <summary>
        /// Opens a new context from the manager's connection provider and database name. The view
        /// model takes ownership of it and disposes it in OnDeactivate when the screen is closed.
        /// </summary>
        public static FixSourceViewModel Create(FixSource fixSource, QuickFixManager quickFixManager)
        {
            var context = DataArchiveContext.Create(quickFixManager.ConnectionProvider, quickFixManager.DatabaseName);

            return new FixSourceViewModel(fixSource, context);
        }

        /// <summary>
        /// Shared by every query and save in the screen. Fix entities loaded through
        /// QueryFixesAsync are tracked by it, so changes made to them by EditQuickFixAsync and
        /// ArchiveSelectedAsync are persisted by SaveChangesAsync.
        /// </summary>
        private readonly DataArchiveContext context;
        private DateTime minTime;
        private DateTime maxTime;
        /// <summary>
        /// The start and end default to the widest possible window until UpdateMinMaxAsync narrows
        /// them to the stored range.
        /// </summary>
        private DateTime queryStartTime = DateTime.MinValue;
        private DateTime queryEndTime = DateTime.MaxValue;
        private FixViewModel selectedFix;
        private IEnumerable<FixViewModel> selectedFixes;
        private string error;
        private ICommand generateReportCommand;
        private ICommand generateReportSelectedCommand;
        private ICommand archiveSelectedCommand;
        private ICommand refreshTimeCommand;
        private ICommand refreshCommand;
        private AsyncDelegateCommand editQuickFixCommand;

        /// <summary>
        /// Builds two report menu entries for each query item of the source, one for all queried
        /// fixes and one for the selection. It also builds one export submenu for each position
        /// config.
        /// </summary>
        private FixSourceViewModel(FixSource fixSource, DataArchiveContext context)
        {
            FixSource = fixSource;
            this.context = context;
            Fixes = new BindableCollection<FixViewModel>();

            ReportCommands = new BindableCollection<MenuCommand<FixQuery>>();
            ReportSelectedCommands = new BindableCollection<MenuCommand<FixQuery>>();

            foreach (var fixQuery in fixSource.QueryItems)
            {
                ReportCommands.Add(new MenuCommand<FixQuery>(fixQuery.Name, GenerateReportCommand, fixQuery));
                ReportSelectedCommands.Add(new MenuCommand<FixQuery>(fixQuery.Name, GenerateReportSelectedCommand, fixQuery));
            }

            ExportMenuItems = new BindableCollection<MenuItem>();

            // If parsing the config or resolving acceptors throws, the exception is swallowed. The
            // export menu then keeps whatever items were added before the failure, possibly none.
            try
            {
                var fixConfig = new QuickFixConfig();
          
                fixConfig.ConfigFromDbFormat(fixSource.Config);

                foreach (var fixPositionConfig in fixConfig.FixPositionConfigs)
                {
                    var menuItem = new MenuItem(fixPositionConfig.Name);

                    // Only acceptors that take a single point are offered, because each fix
                    // exports one named position.
                    foreach (var acceptPosition in IoC.GetAll<IAcceptPosition>().Where(i => i.RequireMultiplePoints == false))
                    {
                        menuItem.Add(new MenuItem<FixPositionConfig, IAcceptPosition>(acceptPosition.Name, FixToAcceptPosition, CanFixToAcceptPosition, fixPositionConfig, acceptPosition));
                    }

                    // Position configs that no eligible acceptor can take are left out of the
                    // menu.
                    if (menuItem.Children.Any())
                    {
                        ExportMenuItems.Add(menuItem);
                    }
                }
            }
            catch
            {
            }
        }

        public BindableCollection<MenuItem> ExportMenuItems { get; }

        public FixSource FixSource { get; }

        public string Name => FixSource.Name;

        public string Description => FixSource.Description;

        public bool IncludeArchived { get; set; }

        public DateTime MinTime
        {
            get { return minTime; }
            set
            {
                if (minTime == value)
                {
                    return;
                }

                minTime = value;
                NotifyOfPropertyChange("MinTime");
            }
        }

        public DateTime MaxTime
        {
            get { return maxTime; }
            set
            {
                if (maxTime == value)
                {
                    return;
                }

                maxTime = value;
                NotifyOfPropertyChange("MaxTime");
            }
        }

        public DateTime QueryStartTime
        {
            get { return queryStartTime; }
            set
            {
                if (queryStartTime == value)
                {
                    return;
                }

                // The new value is clamped into MinTime..MaxTime, so a value later than MaxTime is
                // stored as MaxTime. The equality check compares the unclamped value, so a request
                // that clamps to the current value still raises a notification.
                queryStartTime = MathHelpers.Clamp(value, MinTime, MaxTime);
                NotifyOfPropertyChange("QueryStartTime");
            }
        }

        public DateTime QueryEndTime
        {
            get { return queryEndTime; }
            set
            {
                if (queryEndTime == value)
                {
                    return;
                }

                queryEndTime = MathHelpers.Clamp(value, MinTime, MaxTime);
                NotifyOfPropertyChange("QueryEndTime");
            }
        }

        public BindableCollection<FixViewModel> Fixes { get; }

        /// <summary>
        /// Setting a non-null fix clears SelectedFixes; setting null leaves the multi-selection
        /// untouched. The two setters only pass null to each other, so the mutual reset ends after
        /// one step.
        /// </summary>
        public FixViewModel SelectedFix
        {
            get { return selectedFix; }
            set
            {
                if (Equals(value, selectedFix))
                {
                    return;
                }

                selectedFix = value;
                if (selectedFix != null)
                {
                    SelectedFixes = null;
                }

                NotifyOfPropertyChange("SelectedFix");
            }
        }

        /// <summary>
        /// Unlike the other setters, there is no equality check here, so every assignment notifies.
        /// A non-null value clears SelectedFix.
        /// </summary>
        public IEnumerable<FixViewModel> SelectedFixes
        {
            get { return selectedFixes; }
            set
            {
                selectedFixes = value;
                if (selectedFixes != null)
                {
                    SelectedFix = null;
                }

                NotifyOfPropertyChange("SelectedFixes");
            }
        }

        public BindableCollection<MenuCommand<FixQuery>> ReportCommands { get; }

        public BindableCollection<MenuCommand<FixQuery>> ReportSelectedCommands { get; }

        public string Error
        {
            get { return error; }
            set
            {
                if (error == value)
                {
                    return;
                }

                error = value;
                NotifyOfPropertyChange("Error");
            }
        }

        public ICommand GenerateReportCommand
        {
            // Each command is created on first access and cached in its backing field, so bindings
            // always receive the same instance.
            get { return generateReportCommand ?? (generateReportCommand = new AsyncDelegateCommand<FixQuery>(GenerateReportAsync)); }
        }

        public ICommand GenerateReportSelectedCommand
        {
            get { return generateReportSelectedCommand ?? (generateReportSelectedCommand = new AsyncDelegateCommand<FixQuery>(GenerateReportSelectedAsync)); }
        }

        public ICommand ArchiveSelectedCommand
        {
            get { return archiveSelectedCommand ?? (archiveSelectedCommand = new AsyncDelegateCommand<bool>(ArchiveSelectedAsync)); }
        }

        public ICommand RefreshTimeCommand
        {
            get { return refreshTimeCommand ?? (refreshTimeCommand = new AsyncDelegateCommand(UpdateMinMaxAsync)); }
        }

        public ICommand RefreshCommand
        {
            get { return refreshCommand ?? (refreshCommand = new AsyncDelegateCommand(LoadDataAsync)); }
        }

        public ICommand EditQuickFixCommand
        {
            get { return editQuickFixCommand ?? (editQuickFixCommand = new AsyncDelegateCommand(EditQuickFixAsync, CanEditQuickFix)); }
        }

        /// <summary>
        /// Loads the fix's images if they are not present, then shows the edit dialog. Only when
        /// the dialog returns true are the edited attributes serialised back into the fix, saved
        /// through the shared context, and pushed to the row view model. A null dialog result
        /// counts as a cancel, and any failure is reported in a message box.
        /// </summary>
        private async Task EditQuickFixAsync()
        {
            try
            {
                var fixModel = SelectedFix.Fix;

                if (fixModel.Images == null)
                {
                    await context.Entry(fixModel).Collection(b => b.Images).LoadAsync();
                }

                var editQuickFixViewModel = new EditQuickFixViewModel(fixModel);
                if (DialogHelper.ShowDialog(editQuickFixViewModel) ?? false)
                {
                    fixModel.Attributes = editQuickFixViewModel.Attributes.Select(i => i.FixAttribute).ToDbString();
                    await context.SaveChangesAsync();
                    SelectedFix.UpdateFromModel();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error modifying Quick Fix: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanEditQuickFix()
        {
            // Editing requires supervisor rights and a single selected fix. The multi-selection
            // alone does not enable it.
            return Security.IsSupervisor && SelectedFix != null;
        }

        private async Task GenerateReportAsync(FixQuery fixQuery)
        {
            var fixes = await QueryFixesAsync();

            await OutputReport(fixQuery, fixes);
        }

        private async Task GenerateReportSelectedAsync(FixQuery fixQuery)
        {
            // A single selection takes precedence; otherwise every fix in the multi-selection is
            // reported.
            var fixes = SelectedFix == null
                                ? SelectedFixes.Select(s => s.Fix).ToList()
                                : new List<Fix> {SelectedFix.Fix};

            await OutputReport(fixQuery, fixes);
        }

        /// <summary>
        /// Realises one formatter per formatter config, asks the user for a file, then builds one
        /// FixReportBuilder per fix. It writes the header, one line per fix and the footer to the
        /// chosen file, and afterwards calls ExploreToFile on the path. Any exception is shown to
        /// the user and traced.
        /// </summary>
        private async Task OutputReport(FixQuery fixQuery, List<Fix> fixes)
        {
            try
            {
                //retrieve the query config outside the loop
                var fixQueryConfig = fixQuery.FromDb();

                //create the formatters one time before the loop to cache them
                var realizedFormatters = new List<(FormatterConfig, IObservationFormatter)>();
                foreach (var config in fixQueryConfig.FormatterConfigs)
                {
                    var formatter = config.CreateObsFormatter();
                    realizedFormatters.Add((config, formatter));
                }

                var reportLines = new List<FixReportBuilder>();
                // An empty or null name means the user cancelled, and the method returns before
                // any database work.
                var fileName = FileHelpers.GetSaveFileName(fixQueryConfig.ExportFileFilter, savePath: null, title: "Save File");

                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                foreach (var item in fixes)
                {
                    //prebuild the dictionary with the formatted fix data
                    //then store it in the FixReportBuilder so that we only run the database queries once
                    var formattedFixData = new Dictionary<string, string>();

                    //get all the datasources for this fix
                    var dataSources =
                        await context.DataSources.Where(s => s.SessionId == item.SessionId).ToListAsync();

                    //compare datasource to datasourceId in formatted config
                    foreach (var (config, formatter) in realizedFormatters)
                    {
                        // A formatter whose data source is absent from this fix's session
                        // contributes no tags for the fix.
                        var ds = dataSources.FirstOrDefault(s => s.DataSourceId == config.DataProvider.DataSourceId);
                        if (ds != null)
                        {
                            var obs = await context.GetOneObservationAsync(ds);
                            if (obs != null)
                            {
                                var formatText = formatter.FormatObs(obs);

                                // The i-th formatted string pairs with the i-th item marked
                                // Output. For example, with items A (Output, tag "Lat"), B (not
                                // output) and C (Output, tag "Lon"), formatText[0] maps to "Lat"
                                // and formatText[1] to "Lon".
                                var items = config.Items.Where(s => s.Output).ToList();

                                for (var i = 0; i < formatText.Length; i++)
                                {
                                    var tagName = items[i].Tag;
                                    // Items with empty tags are skipped, and the first formatter
                                    // to supply a tag keeps it; later values for the same tag are
                                    // ignored.
                                    if (!string.IsNullOrEmpty(tagName) && !formattedFixData.ContainsKey(tagName))
                                    {
                                        formattedFixData.Add(items[i].Tag, formatText[i]);
                                    }
                                }
                            }
                        }
                    }

                    var fixConfig = new QuickFixConfig();

                    fixConfig.ConfigFromDbFormat(item.FixSource.Config);
                    // Each fix's own source config is parsed here. The builder receives the
                    // prebuilt tag dictionary so its line can be formatted without repeating the
                    // observation queries.
                    reportLines.Add(new FixReportBuilder(context, item, fixQueryConfig, fixConfig, formattedFixData));
                }

                // write the file
                var sb = new System.Text.StringBuilder();
                // The header and footer are given the screen's QueryStartTime and QueryEndTime,
                // even when the report covers only selected fixes.
                sb.AppendLine(FixReportBuilder.FormatHeaderFooter(FixSource.Name, FixSource.Description, fixQueryConfig, fixQueryConfig.ReportHeader, QueryStartTime, QueryEndTime));
                foreach (var reportLine in reportLines)
                {
                    // Each line is formatted with the directory of the output file.
                    sb.AppendLine(await reportLine.FormatLineAsync(Path.GetDirectoryName(fileName)));
                }
                sb.AppendLine(FixReportBuilder.FormatHeaderFooter(FixSource.Name, FixSource.Description, fixQueryConfig, fixQueryConfig.ReportFooter, QueryStartTime, QueryEndTime));

                File.WriteAllText(fileName, sb.ToString());

                fileName.ExploreToFile();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Error);
                Trace.WriteLine("Error generating report: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the Archived flag to the given value on every selected tracked fix, and commits
        /// them all with one SaveChangesAsync. The Fixes list is not reloaded, so rows that no
        /// longer match IncludeArchived stay visible until the next refresh.
        /// </summary>
        private async Task ArchiveSelectedAsync(bool archive)
        {
            try
            {
                var fixes = SelectedFix == null
                                ? SelectedFixes.Select(s => s.Fix).ToList()
                                : new List<Fix> { SelectedFix.Fix };

                foreach (var fix in fixes)
                {
                    fix.Archived = archive;
                }


                await context.SaveChangesAsync();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Error);
                Trace.WriteLine("Error generating report: " + ex.Message);
            }
        }

        /// <summary>
        /// An iterator, so database loads run only as the caller enumerates the results. It yields
        /// one IResult for each selected fix that has a position named by the config and a valid 2D
        /// position. Fixes that lack either are skipped. Elevation is passed as Length.Empty when
        /// it is missing or invalid.
        /// </summary>
        private IEnumerable<IResult> FixToAcceptPosition(FixPositionConfig config, IAcceptPosition acceptPosition)
        {
            var fixes = SelectedFix == null
                ? SelectedFixes.Select(s => s.Fix).ToList()
                : new List<Fix> { SelectedFix.Fix };

            foreach (var fix in fixes)
            {
                var entry = context.Entry(fix);
                // If positions are not loaded, only those with the config's name are queried.
                // Materialising them in the context fills fix.Positions through relationship
                // fixup, which is what the following FirstOrDefault reads.
                if (!entry.Collection(b => b.Positions).IsLoaded)
                {
                    var dbEntityEntry = context.Entry(fix);
                    dbEntityEntry.Collection(f => f.Positions).Query().Where(f => f.Name == config.Name).ToList();
                }

                var position = fix.Positions.FirstOrDefault(i => i.Name == config.Name);

                if (position == null)
                {
                    continue;
                }

                var pEntry = context.Entry(position);
                // Both observation references are loaded explicitly when not yet loaded, so the
                // null checks below reflect what is stored rather than what is unloaded.
                if (!pEntry.Reference(p => p.Geographic2DObs).IsLoaded)
                {
                    var entry2 = context.Entry(position);
                    entry2.Reference(p => p.Geographic2DObs).Load();
                }

                var entry3 = context.Entry(position);
                if (!entry3.Reference(p => p.ElevationObs).IsLoaded)
                {
                    var entry2 = context.Entry(position);
                    entry2.Reference(p => p.ElevationObs).Load();
                }

                if (position.Geographic2DObs == null)
                {
                    continue;
                }

                var geo = position.Geographic2DObs.ToObs();
                if (!geo.Geographic2D.IsValid)
                {
                    continue;
                }

                var elev = ElleVo.Common.Units.Length.Empty;
                var posElev = position.ElevationObs?.ToObs();

                if (posElev != null)
                {
                    var value = posElev.Elevation;
                    if (value.IsValid)
                    {
                        elev = posElev.Elevation;
                    }
                }

                yield return acceptPosition.AcceptPosition(fix.Name, fix.Description, "Quick Fix", geo.Geographic2D, elev, true).AsResult();
            }
        }

        /// <summary>
        /// Only checks that both arguments are non-null; the selection is not examined.
        /// </summary>
        private bool CanFixToAcceptPosition(FixPositionConfig config, IAcceptPosition acceptPosition)
        {
            return config != null && acceptPosition != null;
        }

        protected override void OnActivate()
        {
            // Refreshes the time bounds on a thread-pool task without awaiting it. Failures are
            // reported through Error, not thrown.
            Task.Run(UpdateMinMaxAsync);
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // The context is disposed only on close, because a screen that is merely deactivated
            // may be activated again and still needs it.
            if (close)
            {
                context.Dispose();
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Filters by this source's id and by an inclusive window from QueryStartTime to
        /// QueryEndTime. Archived fixes are dropped unless IncludeArchived is set. FixSource is
        /// eagerly included because OutputReport reads item.FixSource.Config.
        /// </summary>
        private Task<List<Fix>> QueryFixesAsync()
        {
            IQueryable<Fix> fixes = context.Fixes.AsQueryable();

            if (!IncludeArchived)
            {
                fixes = fixes.Where(i => i.Archived == false);
            }

            return fixes.Where(i => i.FixSourceId == FixSource.Id && i.UtcTimeCreated >= QueryStartTime && i.UtcTimeCreated >= QueryStartTime && i.UtcTimeCreated <= QueryEndTime)
                .Include(s => s.FixSource)
                .ToListAsync();
        }

        private async Task LoadDataAsync()
        {
            try
            {
                // The list is cleared before the query, so it stays empty if the query fails.
                Fixes.Clear();
                var fixes = await QueryFixesAsync();

                Fixes.AddRange(fixes.Select(i => new FixViewModel(i)));
                // A successful load clears any earlier error message.
                Error = string.Empty;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                Trace.WriteLine(ex);
            }
        }

        private async Task UpdateMinMaxAsync()
        {
            try
            {
                // DefaultIfEmpty makes a source with no fixes yield DateTime.MinValue for both
                // bounds instead of failing, which collapses the query window to that single
                // value.
                MinTime = await context.Fixes.Where(s => s.FixSourceId == FixSource.Id).Select(s => s.UtcTimeCreated).DefaultIfEmpty(DateTime.MinValue).MinAsync();
                MaxTime = await context.Fixes.Where(s => s.FixSourceId == FixSource.Id).Select(s => s.UtcTimeCreated).DefaultIfEmpty(DateTime.MinValue).MaxAsync();

                // The bounds are set first so the clamping in these setters uses the new range.
                // Each refresh resets the window to the full range and overwrites any times the
                // user chose.
                QueryStartTime = MinTime;
                QueryEndTime = MaxTime;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                Trace.WriteLine(ex);
            }
        }
    }
}
