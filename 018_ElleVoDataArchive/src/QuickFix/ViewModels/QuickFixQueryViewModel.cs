/*
 * A screen for querying survey data over the sessions a quick fix manager supplies, using one
 * named DataQuery that is shared through the data query service. Sessions are wrapped as
 * SelectableSession and listed in QuickFixes. In basic mode the query runs on the sessions
 * highlighted in the list. In advanced mode it uses the sessions whose check flag is set. Setup
 * waits for the manager's LoadedEvent if the manager is not yet loaded. Saving, reverting and
 * change detection are all passed on to the embedded QueryViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Microsoft.Win32;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.QuickFix.Models;
using System.Windows.Input;
using ElleVo.DataArchive.Query.Persistence;
using System.Diagnostics;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Framework.Results;
using ElleVo.DataArchive.LocalizedResources;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    /// <summary>
    /// NonShared creation gives every import its own instance, and each instance subscribes to the
    /// manager's events.
    /// </summary>
    [Export(typeof(QuickFixQueryViewModel)), PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class QuickFixQueryViewModel : SaveableScreen
    {
        readonly IQuickFixManager quickFixManger;
        /// <summary>
        /// Found or created by the name "QuickFixQuery", so every instance of this screen edits the
        /// same query object in the service.
        /// </summary>
        readonly DataQuery dataQuery;
        /// <summary>
        /// Either null or a non-empty sequence ordered by UtcStartTime. It is never an empty
        /// sequence.
        /// </summary>
        IEnumerable<SelectableSession> selectedQuickFixes;
        string filter = "Survey Data Query File (*.4dq)|*.4dq"; 
        bool isAdvanced;

        AsyncDelegateCommand editQuickFixCommand;
        DelegateResultCommand manageQuickFixesCommand;
        RelayCommand importCommand;
        RelayCommand exportCommand;
        RelayCommand selectCommand;
        RelayCommand deSelectCommand;
        AsyncDelegateCommand updateCommand;
        /// <summary>
        /// Set on every assignment to SelectedQuickFixes, even when the value is the same, and
        /// never cleared here. In basic mode it enables UpdateCommand.
        /// </summary>
        bool selectedChanged;

        public QuickFixQueryViewModel(QuickFixManager manager, IDataQueryService dataQueryService,  DialogButtons buttons = DialogButtons.OkCancel) : base(buttons)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");

            quickFixManger = manager;
            
            // The query method is forced to AllDataFromSession every time the screen is built,
            // whatever value the stored query had.
            dataQuery = GetOrCreateAndReturnQuickFixQuery(dataQueryService);
            dataQuery.Method = QueryMethod.AllDataFromSession;

            // QueryVM receives the same dataQuery object, so changes made through QueryVM, Import
            // or Export all act on the one shared query.
            QueryVM = new QueryViewModel(manager, dataQuery, false, DialogButtons.Ok);
            this.DisplayName = Strings.QuickFixQueryTool;


            QuickFixes = new BindableCollection<SelectableSession>();
          

            // Initalize must run only after the manager has loaded its sessions. It runs now if
            // the manager is ready, or once when LoadedEvent fires.
            if(quickFixManger.Loaded)
            {
                Initalize();
            }
            else
            {
                quickFixManger.LoadedEvent += new EventHandler(OnManagerLoaded);
            }

            // This must come after QueryVM is created, because the setter writes to QueryVM. The
            // value false shows query results and hides the close-results button.
            IsAdvanced = false;
           
        }

        public QueryViewModel QueryVM { get; set; }

        public BindableCollection<SelectableSession> QuickFixes { get; }

        public IEnumerable<SelectableSession> SelectedQuickFixes 
        { get => selectedQuickFixes;
            set
            {
                // OrderBy is lazy, so the sort is redone against the assigned sequence each time
                // SelectedQuickFixes is enumerated.
                if (value != null && value.Any())
                {
                    selectedQuickFixes = value.OrderBy(s => s.UtcStartTime);
                }
                else
                {
                    selectedQuickFixes = null;
                }

                selectedChanged = true;
            }
        }

        public bool IsAdvanced
        {
            get => isAdvanced;
            set
            {
                isAdvanced = value;

                // Advanced mode shows the close-results button and hides results. Basic mode does
                // the opposite.
                QueryVM.ShowCloseResultsButton = isAdvanced;
                QueryVM.ShowQueryResults = !isAdvanced;

                NotifyOfPropertyChange(nameof(IsAdvanced));
            }
        }

        private void OnManagerLoaded(object sender, EventArgs e)
        {
            // Unsubscribing first means this handler sets the screen up at most once.
            quickFixManger.LoadedEvent -= OnManagerLoaded;

            Initalize();
        }

        DataQuery GetOrCreateAndReturnQuickFixQuery(IDataQueryService dataQueryService)
        {
            // The name must match exactly. When no query has it, a new one is added and
            // DataQueries.Last() is returned, which depends on Add placing the new query at the
            // end.
            if(dataQueryService.DataQueries.Any(s => s.Name == "QuickFixQuery"))
            {
                return dataQueryService.DataQueries.First(s => s.Name == "QuickFixQuery");
            }
            else
            {
                dataQueryService.Add(new DataQuery() { Name = "QuickFixQuery"});
                return  dataQueryService.DataQueries.Last();
            }
        }

        private void Initalize()
        {

            // FixTaken is subscribed here, after the manager has loaded, so its rebuilds only ever
            // follow a completed first load.
            QuickFixes.Clear();
            QuickFixes.AddRange(quickFixManger.GetSessions().Select(s => new SelectableSession(s)));
            quickFixManger.FixTaken += new EventHandler<EventArgs>(OnFixTaken);


            if (QuickFixes.Any())
            {           
               // The last session in the manager's order gets its check flag set. This is separate
               // from the list selection held in SelectedQuickFixes.
               QuickFixes.Last().IsSelected = true;
            }

            // Sessions are given to QueryVM before QueryVM.Initialize, so its first setup sees
            // them.
            SetupQuerySessions();
            QueryVM.Initialize();
        }

        private void OnFixTaken(object sender, EventArgs e)
        {
            // New wrappers are built, so every earlier check flag is lost and only the last
            // session ends up checked.
            QuickFixes.Clear();
            QuickFixes.AddRange(quickFixManger.GetSessions().Select(s => new SelectableSession(s)));


            if (QuickFixes.Any())
            {
                QuickFixes.Last().IsSelected = true;
            }
        }
   
        protected override void OnDeactivate(bool close)
        {

            if (close)
            {
                quickFixManger.LoadedEvent -= OnManagerLoaded;
                // Removing with a new delegate works because delegate equality compares the target
                // and the method. Both handlers stay attached while the screen is only deactivated
                // without closing.
                quickFixManger.FixTaken -= new EventHandler<EventArgs>(OnFixTaken);
            }

            base.OnDeactivate(close);
        }

        private void SetupQuerySessions()
        {
            if (IsAdvanced)
            {
                SetupAdvancedQuerySessions();
            }
            else
            {
                SetupBasicQuerySessions();
            }
        }

        private void SetupBasicQuerySessions()
        {
            // When nothing is selected, the ?? below also yields an empty list, so
            // QueryVM.Sessions ends up empty either way.
            if(SelectedQuickFixes == null || !SelectedQuickFixes.Any())
            {
                QueryVM.Sessions = new List<Session>();
            }

           

            QueryVM.Sessions = SelectedQuickFixes?.Select(s => s.Session).ToList() ?? new List<Session>();    
        }

        private void SetupAdvancedQuerySessions()
        {
            // Uses the check flags in QuickFixes order, not the list selection.
            QueryVM.Sessions = QuickFixes.Where(s => s.IsSelected == true).Select(s => s.Session).ToList();
        }

        public ICommand EditQuickFixCommand
        {
            get
            {
                if (editQuickFixCommand == null)
                {
                    editQuickFixCommand = new AsyncDelegateCommand(async () => await EditQuickFixAsync(), CanEditQuickFix);
                }
                return editQuickFixCommand;
            }
        }

        private async Task EditQuickFixAsync()
        {
            try
            {
                // Single requires exactly one selected session, which CanEditQuickFix ensures
                // before the command runs. Any exception is shown to the user in a message box.
                await SelectedQuickFixes.Single().EditAsync(quickFixManger);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error modifying Quick Fix: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanEditQuickFix()
        {
            // Count() enumerates the lazily sorted sequence each time the command's state is
            // checked.
            return Security.IsSupervisor && SelectedQuickFixes != null && SelectedQuickFixes.Count() == 1;
        }

        public ICommand ManageQuickFixesCommand => manageQuickFixesCommand ?? (manageQuickFixesCommand = new DelegateResultCommand(ManageQuickFixes));

        IEnumerable<IResult> ManageQuickFixes()
        {
            // DelegateResultCommand runs the yielded result, which shows the management dialog
            // with OK, Cancel and Apply buttons.
            yield return Show.ScreenDialog(new ManageQuickFixesViewModel(quickFixManger, DialogButtons.OkCancelApply));
        }

        public ICommand ImportCommand => importCommand ?? (importCommand = new RelayCommand(param => Import(), param => CanImport()));

        void Import()
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = filter;

                // ShowDialog returns a nullable bool, and it is false when the user cancels.
                if((bool)dlg.ShowDialog())
                {
                  var importValue = DataQueryPersistence.Import(dlg.FileName);
                  // CopyFrom fills the existing dataQuery, so QueryVM keeps pointing at the same
                  // object. QueryVM.RevertChanges is then called against the imported values.
                  dataQuery.CopyFrom(importValue);
                  QueryVM.RevertChanges();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error importing data query setttings: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        bool CanImport()
        {
            return true;
        }

        public ICommand ExportCommand => exportCommand ?? (exportCommand = new RelayCommand(param => Export(), param => CanExport()));

        void Export()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();

                dlg.AddExtension = true;
                dlg.Filter = filter;

                // Export is skipped when the user cancels or when the file name is blank.
                if ((bool)dlg.ShowDialog() && !string.IsNullOrWhiteSpace(dlg.FileName))
                {
                    DataQueryPersistence.Export(dataQuery, dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error exporting data query setttings: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        bool CanExport()
        {
            return true;
        }


        public ICommand SelectCommand => selectCommand ?? (selectCommand = new RelayCommand(param => Select(), param => CanSelect()));

        void Select()
        {
            // Sets the check flag on every highlighted session. CanSelect returns false when
            // SelectedQuickFixes is null, which keeps this loop from running over null.
            foreach (var s in SelectedQuickFixes)
            {
                if (!s.IsSelected)
                {
                    s.IsSelected = true;
                }
            }
        }

        public bool CanSelect()
        {
            if(SelectedQuickFixes != null)
            {
                // Enabled while at least one highlighted session is unchecked.
                return SelectedQuickFixes.Any(s => s.IsSelected == false);
            }

            return false;
        }

        public ICommand DeSelectCommand => deSelectCommand ?? (deSelectCommand = new RelayCommand(param => DeSelect(), param => CanDeSelect()));

        void DeSelect()
        {
            // Clears the check flag on every highlighted session. CanDeSelect guards against null
            // in the same way as Select.
            foreach (var s in SelectedQuickFixes)
            {
                if (s.IsSelected)
                {
                    s.IsSelected = false;
                }
            }
        }

        public bool CanDeSelect()
        {
            if(SelectedQuickFixes != null)
            {
                return SelectedQuickFixes.Any(s => s.IsSelected == true);
            }

            return false;
        }

        public ICommand UpdateCommand => updateCommand ?? (updateCommand = new AsyncDelegateCommand(async () => await UpdateAsync(), CanUpdate));

        async Task UpdateAsync()
        {
            try
            {
                // The order matters: sessions are chosen first, then QueryVM is reinitialized over
                // them. Only basic mode goes on to build and run the query. Advanced mode stops
                // after setup.
                SetupQuerySessions();
                QueryVM.ReIinitialize();

                if (!IsAdvanced)
                {
                    QueryVM.SetupBasicQuery();
                    QueryVM.LocalDataQueryVm.QueryMethod = QueryMethod.AllDataFromSession;
                    await QueryVM.RunQueryAsync();
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the trace output only. Nothing is shown to the user and
                // nothing is rethrown.
                Trace.Write(ex.Message);
            }
          
        }

        public bool CanUpdate()
        {
            // Basic mode needs a selection to have been assigned at least once. Advanced mode is
            // always enabled.
            if (!IsAdvanced)
            {
                return selectedChanged;
            }
            else
            {
                return true;
            }
        }
        public override bool HasChanges()
        {
            return QueryVM.HasChanges();
        }

        public override void SaveChanges()
        {
            QueryVM.SaveChanges();
        }

        public override void RevertChanges()
        {
            QueryVM.RevertChanges();
        }
    }

    /// <summary>
    /// Pairs a Session with a bindable check flag that raises change notification. The flag starts
    /// false.
    /// </summary>
    internal class SelectableSession : BindableObject
    {
        readonly Session session;
        bool isSelected;

        public SelectableSession(Session session)
        {
            this.session = session;
            isSelected = false;
        }

        public Session Session => session;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        /// <summary>
        /// SpecifyKind marks the stored value as UTC without shifting it. For example, an
        /// unspecified 10:00 becomes 10:00 UTC.
        /// </summary>
        public DateTime UtcStartTime => DateTime.SpecifyKind(session.UtcStartTime, DateTimeKind.Utc);
        public DateTime UtcEndTime => DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc);

        public string Name => Session.Name;
        public string Description => Session.Description;

        public async Task EditAsync(IQuickFixManager quickFixManager)
        {
        }
    }
}
