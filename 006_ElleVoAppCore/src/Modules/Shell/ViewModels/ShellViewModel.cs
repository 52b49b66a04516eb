using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.AppCore.License;
using ElleVo.AppCore.License.ViewModels;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.Common;
using ElleVo.Common.CommandLine;
using ElleVo.Common.Collections;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Types;
using ElleVo.Configuration;
using ElleVo.Configuration.License;
using ElleVo.Configuration.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.StatusBar;
using ElleVo.Modules.ToolBars;
using ElleVo.NavView.Settings;
using ElleVo.TraceListener;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    /// <summary>
    /// Abstract base for concrete shells, which override Menu, Ribbon, ToolBars, StatusBar and
    /// Explorer. Because the conductor is OneActive, at most one of the workspaces in Items is
    /// active at a time.
    /// </summary>
    public abstract class ShellViewModel : Conductor<IWorkspace>.Collection.OneActive, IShell
    {
        /// <summary>
        /// Raised in ActivateItem before the base activation runs, so handlers still see the
        /// previous workspace as ActiveItem; it is not raised once closing is set.
        /// </summary>
        public event EventHandler ActiveWorkspaceChanging;
        /// <summary>
        /// Raised from OnActivationProcessed after Caliburn has processed the activation, whether
        /// or not that activation succeeded.
        /// </summary>
        public event EventHandler ActiveWorkspaceChanged;
        /// <summary>
        /// Raised by the CurrentTheme setter only after the merged dictionaries have been swapped.
        /// </summary>
        public event EventHandler CurrentThemeChanged;

        /// <summary>
        /// Backing field for DefaultRootDirectory; LoadProject compares the root against it to
        /// decide whether to save a full project path or only the project name.
        /// </summary>
        private string defaultRootDirectory;
        /// <summary>
        /// Set by InitializeWorkspace; the non-initializing branch of LoadProject checks it so that
        /// module PreInitialize and Initialize are not repeated on a later load.
        /// </summary>
        protected bool workspaceInitialized;
        /// <summary>
        /// Set once modules have been loaded for an existing station; OnViewLoaded uses it to
        /// choose between loading the workspace and showing the startup dialog, and UnloadProject
        /// unloads only when it is set.
        /// </summary>
        protected bool isProjectLoaded;
        /// <summary>
        /// Dispatcher of the thread that constructed the shell; AddAlert posts to it so that alerts
        /// can be added from any thread.
        /// </summary>
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Copied from the close argument of OnDeactivate; while true, ActivateItem ignores every
        /// activation request.
        /// </summary>
        private bool closing;

        /// <summary>
        /// MEF fills these imports after the constructor has run, so they are not available inside
        /// it; applicationConfiguration is only serialized to the trace at startup.
        /// </summary>
        [Import] private IAppConfiguration applicationConfiguration;
        [Import] private IMainWindowTitleParams mainWindowTitleParams;
        [Import] private LicenseController licenseController;

        /// <summary>
        /// Shared with derived shells; LoadWorkspace and UnloadWorkspace return early when it is
        /// null.
        /// </summary>
        [Import]
        protected IWorkspaceManager workspaceManager;

        /// <summary>
        /// Modules ordered by their metadata Level (see the constructor); every lifecycle loop in
        /// this class walks them in that order.
        /// </summary>
        [ImportMany]
        public OrderingCollection<IModule, IModuleMetaData> Modules { get; private set; }

        /// <summary>
        /// Cached dialog model; the OnShutDown callback in ManageWorkspaces clears it, so the next
        /// call builds a fresh one.
        /// </summary>
        private ManageWorkspacesViewModel manageWorkspacesViewModel;

        /// <summary>
        /// Swaps the theme resource dictionary that is merged into the application resources.
        /// </summary>
        public ResourceDictionary CurrentTheme
        {
            get => _currentTheme;
            set
            {
                // Assigning the same instance again does nothing and raises no event.
                if (_currentTheme == value) return;
                // The old dictionary is removed before the new one is added, so at most one theme
                // set through this property is merged at a time; assigning null removes the theme
                // entirely.
                if (_currentTheme != null)
                    Application.Current.Resources.MergedDictionaries.Remove(_currentTheme);
                _currentTheme = value;
                if (_currentTheme != null)
                    Application.Current.Resources.MergedDictionaries.Add(_currentTheme);
                CurrentThemeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private ResourceDictionary _currentTheme;

        /// <summary>
        /// Defaults to null so that shells without these elements need not override them.
        /// UnloadProject calls Explorer.ClearSelectedItem directly, so a shell that loads projects
        /// must return an Explorer.
        /// </summary>
        public virtual IMenu Menu => null;

        public virtual IRibbon Ribbon => null;

        public virtual IToolBars ToolBars => null;

        public virtual IStatusBar StatusBar => null;

        public virtual ISystemExplorer Explorer => null;

        protected ShellViewModel()
        {
            // Must run on the UI thread, because AddAlert later posts to this dispatcher.
            dispatcher = Dispatcher.CurrentDispatcher;

            CompanyName = "Contoso";
            ApplicationName = "NavView";
            // The DefaultRootDirectory setter also assigns RootDirectory, so both start as
            // <CommonDocuments>\<CompanyName>\<ApplicationName> until the command line or the
            // saved settings change RootDirectory.
            DefaultRootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), CompanyName, ApplicationName);

            Modules = new OrderingCollection<IModule, IModuleMetaData>(lazyRule => lazyRule.Metadata.Level, false);
        }

        /// <summary>
        /// Set by Restart just before Close; it makes CanClose skip the exit confirmation and makes
        /// OnDeactivate unload only the workspace and not the modules.
        /// </summary>
        private bool isRestarting;

        /// <summary>
        /// First step of OnInitialize, so it runs before the settings are resolved; RootDirectory
        /// here is still the default root.
        /// </summary>
        private void InitializeSystem()
        {
            // CreateDirectory does nothing if the folder already exists, so this is safe on every
            // start.
            Directory.CreateDirectory(RootDirectory);

            TimeController.Init();
            TimeController.SyncSysToUtc();

            InitializeUserSecurity();

            licenseController?.Initialize();

            // A class handler applies to every TextBox in the process, not only to those inside
            // the shell view.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(OnTextBoxGotFocus));

            mainWindowTitleParams.ApplicationName = ApplicationName;

            // Both events go to the same handler, which writes Config.IsActive back into the
            // station's Station.xml.
            Config.SettingsUpdated += OnStationSettingsUpdated;
            StationSettings.SettingsUpdated += OnStationSettingsUpdated;
        }

        /// <summary>
        /// Returns an empty string for null and indented JSON otherwise; OnInitialize writes the
        /// result to the trace.
        /// </summary>
        public static string ToJson(IAppConfiguration value)
        {
            return value == null ? string.Empty : JsonConvert.SerializeObject(value, Formatting.Indented);
        }

        /// <summary>
        /// Selects all text when a TextBox gains focus. The selection is queued with BeginInvoke so
        /// it runs after the current event has finished, and it is skipped if some handler has
        /// marked the event handled by then.
        /// </summary>
        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox textBox))
                return;
            textBox.Dispatcher.BeginInvoke(new Action(() =>
                                                          {
                                                              if (!e.Handled)
                                                                  textBox.SelectAll();
                                                          }));
        }

        #region Workspaces

        /// <summary>
        /// Pre-fills the wizard with the project name "Project" and the station name "Station".
        /// </summary>
        public IEnumerable<IResult> NewProject()
        {
            return NewProject("Project", "Station");
        }

        protected bool CanStartNewProject()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Builds the new-project wizard. The name page has Priority 0 and the station page 100, so
        /// a module page with Priority 50 appears between them and one with 150 appears after the
        /// station page.
        /// </summary>
        protected IEnumerable<IResult> NewProject(string projectName, string stationName)
        {
            var newProjectViewModel = IoC.Get<WizardWindow>();
            // When HideStationSelect is set in the mask, the station page gets the Cancel option
            // set instead of All.
            var options = CurrentConfiguration.ProjectWizardPageOptionsMask.HasFlag(ProjectWizardPageOptions.HideStationSelect)
                              ? StationSelectOptions.Cancel
                              : StationSelectOptions.All;
            var projectNameVm = new ProjectNameWizardPageViewModel(RootDirectory, projectName) { Priority = 0 };
            var stationNameVm = new StationNameWizardPageViewModel(stationName, RootDirectory, options) { Priority = 100 };

            var wizardScreens = new List<IWizardScreen>
                                    {
                                        projectNameVm,
                                        stationNameVm,
                                    };

            // Reading Value creates the module instance; if a module fails, only its pages are
            // left out and the failure is traced.
            foreach (var moduleLazy in Modules)
            {
                try
                {
                    var pages = moduleLazy.Value.NewProjectPages;
                    if (pages != null)
                        wizardScreens.AddRange(pages);
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Module {moduleLazy} error loading new Project pages: {e.GetBaseException().Message}");
                }
            }

            newProjectViewModel.DisplayName = "New Project";
            // OrderBy is stable, so pages with equal Priority keep the order in which they were
            // added: name, station, then modules in Modules order.
            newProjectViewModel.AddPages(wizardScreens.OrderBy(i => i.Priority));
            var showWizard = Show.WindowDialog(newProjectViewModel, null,
                                                 new Dictionary<string, object>
                                                         {
                                                                 {"ShowInTaskbar", false},
                                                                 {"ResizeMode", ResizeMode.CanResize},
                                                                 {"SizeToContent", SizeToContent.Manual},
                                                                 {"Height", 500d},
                                                                 {"Width", 800d},
                                                         });

            // Attached before the dialog is yielded, so it runs when Caliburn completes the
            // dialog; a cancelled wizard changes nothing.
            showWizard.Completed += (o, e) =>
                                                 {
                                                     if (e.WasCancelled)
                                                         return;

                                                     var copyProject = true;

                                                     // For an existing station, its Config folder is
                                                     // first copied into the new project; if the copy
                                                     // fails, the wizard ends without opening anything.
                                                     if (!stationNameVm.IsNewStation)
                                                     {
                                                         copyProject = HandleCreateFromExistingStation(projectNameVm, stationNameVm);
                                                     }

                                                     if (!copyProject)
                                                         return;

                                                    // NewStation and ExistingStation never both hold a
                                                    // name: the one that matches IsNewStation gets the
                                                    // station name and the other is empty.
                                                    // IsActiveStation is read from the station page for
                                                    // a new station, or from its import selection for an
                                                    // existing one.
                                                    var openProjectData =
                                                               new OpenProjectData(projectNameVm.BaseDirectory)
                                                                   {
                                                                           Project = projectNameVm.SelectedProject,
                                                                           IsNewStation = stationNameVm.IsNewStation,
                                                                           NewStation =
                                                                                   stationNameVm.IsNewStation
                                                                                           ? stationNameVm.StationName
                                                                                           : string.Empty,
                                                                           ExistingStation =
                                                                                   !stationNameVm.IsNewStation
                                                                                           ? stationNameVm.StationName
                                                                                           : string.Empty,
                                                                           IsActiveStation =
                                                                                   stationNameVm.IsNewStation
                                                                                           ? stationNameVm.IsActiveStation
                                                                                           : stationNameVm.ImportStationSelectionViewModel.IsActiveStation,
                                                                   };

                                                     // For an existing station the OpenProject else
                                                     // branch does not call onProjectOpening, so this
                                                     // preload is where Config is pointed at the new
                                                     // project and the wizard's Save runs; OpenProject
                                                     // then relaunches.
                                                     if (!openProjectData.IsNewStation)
                                                     {
                                                         PreloadNewProjectExistingStation(openProjectData, () => newProjectViewModel.Save());
                                                     }
                                                     OpenProject(openProjectData, () => newProjectViewModel.Save());
                                                 };
            yield return showWizard;
        }

        /// <summary>
        /// Copies
        /// &lt;ImportProjectFolder&gt;\&lt;ImportProject&gt;\Local\&lt;ImportStation&gt;\Config
        /// into &lt;BaseDirectory&gt;\&lt;SelectedProject&gt;\Local\&lt;ImportStation&gt;\Config,
        /// so the station keeps its imported name. Returns false when CopyFolderContents reports
        /// failure.
        /// </summary>
        private bool HandleCreateFromExistingStation(ProjectNameWizardPageViewModel projectNameVm,
                                                     StationNameWizardPageViewModel stationNameVm)
        {
            var copyProject = true;
            var sourcePath = Path.Combine(stationNameVm.ImportProjectFolder, stationNameVm.ImportProject, "Local", stationNameVm.ImportStation, "Config");
            var destinationPath = Path.Combine(projectNameVm.BaseDirectory, projectNameVm.SelectedProject, "Local", stationNameVm.ImportStation, "Config");
            if (!ConfigHelper.CopyFolderContents(sourcePath, destinationPath, false))
            {
                copyProject = false;
            }

            return copyProject;
        }

        /// <summary>
        /// Caliburn guard for the NewProject action by naming convention: the action is enabled
        /// only for supervisors.
        /// </summary>
        protected bool CanNewProject()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Open-project wizard. All its pages share the single OpenProjectData instance and fill it
        /// in; it starts with the current project selected.
        /// </summary>
        public IEnumerable<IResult> OpenProject()
        {
            var vm = IoC.Get<WizardWindow>();
            vm.DisplayName = "Open Project";

            var openProjectData = new OpenProjectData(RootDirectory)
                                      {
                                          Project = CurrentProject,
                                      };

            vm.AddPages(new SelectProjectViewModel(openProjectData));

            // Note that the station selection page is added only when HideStationSelect is not set;
            // otherwise the station is fixed to "Station".
            if (!CurrentConfiguration.ProjectWizardPageOptionsMask.HasFlag(ProjectWizardPageOptions.HideStationSelect))
            {
                vm.AddPages(new SelectStationViewModel(openProjectData));
            }
            else
            {
               openProjectData.ExistingStation = "Station";
            }

            var showWizard = Show.WindowDialog(vm, null,
                                               new Dictionary<string, object>
                                                   {
                                                       {"ShowInTaskbar", false},
                                                       {"ResizeMode", ResizeMode.CanResize},
                                                       {"Height", 300d},
                                                       {"Width", 450d},
                                                   });

            // A cancelled wizard does nothing; otherwise the filled data goes to OpenProject,
            // which relaunches the process.
            showWizard.Completed += (o, e) =>
            {
                if (e.WasCancelled)
                    return;

                OpenProject(openProjectData, () => vm.Save());
            };

            yield return showWizard;
        }

        /// <summary>
        /// Caliburn guard for OpenProject: the action is enabled only for supervisors.
        /// </summary>
        protected bool CanOpenProject()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Copies the current project folder into a new, empty folder chosen by the user and then
        /// reveals it in Explorer.
        /// </summary>
        public IEnumerable<IResult> ProjectSaveAs()
        {
            var dlg = new CommonOpenFileDialog()
                          {
                              Title = "Select New Project Directory",
                              IsFolderPicker = true,
                              AddToMostRecentlyUsedList = true,
                              AllowNonFileSystemItems = false,
                              EnsurePathExists = true,
                              EnsureReadOnly = false,
                              EnsureValidNames = true,
                              Multiselect = false,
                              ShowPlacesList = true
                          };

            // If the dialog is not closed with Ok, the result completes as cancelled and Caliburn
            // stops the coroutine, so none of the lines below run.
            yield return new ShowCommonFileDialogResult(dlg);

            var destinationFolder = dlg.FileName;

            // Any existing entry, file or folder, makes the folder count as not empty; Any stops
            // at the first entry found.
            if (Directory.EnumerateFileSystemEntries(destinationFolder).Any())
            {
                yield return Show.MessageBox("Destination folder is not empty.\r\nDestination folder must be empty to save project to a new folder.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK);
                yield break;
            }

            // The exception is kept in a variable because C# does not allow yield return inside a
            // catch block, so the error box is shown after the try.
            Exception exception = null; 
            try
            {
                // Copies with the exclusions in CopyProject: station Data, State and Working
                // folders, and Shared\Data, are not copied.
                CopyProject.Copy(Config.RootProjectFolder, destinationFolder);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception != null)
                yield return new ShowMessageBoxResult(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK);

            // The /select switch opens Explorer on the parent folder with the destination
            // highlighted.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + destinationFolder + "\"");
        }

        /// <summary>
        /// Caliburn guard for ProjectSaveAs: the action is enabled only for supervisors.
        /// </summary>
        protected bool CanProjectSaveAs()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Opens the requested project.  
        /// </summary>
        /// <param name="openProjectData"></param>
        /// <param name="onProjectOpening">Action that must be executed before the project is loaded so dependant modules have a chance to prepare.</param>
        public void OpenProject(OpenProjectData openProjectData, Action onProjectOpening = null)
        {
            // Both branches end in Restart, which starts a new process and closes this one;
            // nothing is loaded into the running process.
            if (openProjectData.IsNewStation)
            {
                // A non-null ActiveItem that does not implement IClose makes this cast throw; a
                // null ActiveItem is skipped.
                var activeItem = (IClose) ActiveItem;
                activeItem?.TryClose();

                // Names and the base directory are trimmed; for example, base " C:\Projects " and
                // project "Demo " give the root C:\Projects\Demo.
                var project = openProjectData.Project.Trim();
                var station = openProjectData.NewStation.Trim();
                var rootProjectFolder = Path.Combine(openProjectData.BaseDirectory.Trim(), project);

                Config.SetProjectName(project);
                Config.SetStationName(station);
                // SetRootProjectFolder must run before LocalConfigProjectFolder is read below,
                // because the Station.xml path is built from it.
                Config.SetRootProjectFolder(rootProjectFolder, station);
                Config.SetDefaultSharedProjectFolders(rootProjectFolder);

                // Changes the working directory of the whole process to the project root.
                Directory.SetCurrentDirectory(rootProjectFolder);

                StationSettings.Instance.IsActiveOnline = openProjectData.IsActiveStation;
                // Saves the chosen online state for the new station before relaunch, so the new
                // process reads it in LoadStationSettings.
                StationSettings.Instance.SaveConfig(Path.Combine(Config.LocalConfigProjectFolder, "Station.xml"));

                // Runs after the config is written but before the process restarts, so wizard
                // pages can save into the new project folders.
                if (onProjectOpening != null)
                    onProjectOpening();

                Restart(rootProjectFolder, station);
            }
            else
            {
                // Only when the override flag is set: Station.xml at
                // <Base>\<Project>\Local\<Station>\Config is loaded, its IsActiveOnline replaced
                // and saved back; otherwise the file is not touched.
                if (openProjectData.IsOverrideExistingStationIsActiveStation)
                {
                    var stationFile =
                        Path.Combine(
                                     openProjectData.BaseDirectory,
                                     openProjectData.Project,
                                     "Local",
                                     openProjectData.ExistingStation,
                                     "Config",
                                     "Station.xml");

                    StationSettings.Instance.LoadConfig(stationFile);
                    StationSettings.Instance.IsActiveOnline = openProjectData.IsActiveStation;
                    StationSettings.Instance.SaveConfig(stationFile);
                }

                // Unlike the new-station branch, these values are passed on without trimming.
                Restart(
                  Path.Combine(openProjectData.BaseDirectory, openProjectData.Project),
                  openProjectData.ExistingStation);
            }
        }

        /// <summary>
        /// Does the same configuration steps as the new-station branch of OpenProject, but writes
        /// no Station.xml and does not restart; it only leaves Config pointing at the new project
        /// so the callback saves there.
        /// </summary>
        private void PreloadNewProjectExistingStation(OpenProjectData openProjectData, Action onProjectOpening = null)
        {
            var activeItem = (IClose)ActiveItem;
            activeItem?.TryClose();

            var project = openProjectData.Project.Trim();
            var station = openProjectData.ExistingStation.Trim();
            var rootProjectFolder = Path.Combine(openProjectData.BaseDirectory.Trim(), project);

            Config.SetProjectName(project);
            Config.SetStationName(station);
            Config.SetRootProjectFolder(rootProjectFolder, station);
            Config.SetDefaultSharedProjectFolders(rootProjectFolder);

            Directory.SetCurrentDirectory(rootProjectFolder);

            if (onProjectOpening != null)
                onProjectOpening();
        }

        private void HandleCreatingNewStation(OpenProjectData openProjectData, Action onProjectOpening = null)
        {
            UnloadProject();     

            CurrentProject = openProjectData.Project.Trim();
            StationName = openProjectData.NewStation.Trim();
            RootDirectory = openProjectData.BaseDirectory.Trim();

            // Update settings
            SetWorkingFolder();

            if (onProjectOpening != null)
                onProjectOpening();

            LoadProject(RootDirectory, CurrentProject, StationName);
        }

        private void HandleOpeningExistingStation(OpenProjectData openProjectData, Action onProjectOpening = null)
        {
            // Check if it is the currently opened project and station
            if (NewProjectAndStationMatchesExisting(openProjectData)) return; // Do nothing

            // Check whether path contains invalid characters
            if (Config.IsValidFolderName(Path.Combine(openProjectData.Project, openProjectData.ExistingStation)))
            {
                UnloadProject();

                CurrentProject = openProjectData.Project;
                StationName = openProjectData.ExistingStation;
                RootDirectory = openProjectData.BaseDirectory;

                // Update settings
                SetWorkingFolder();

                if (onProjectOpening != null)
                    onProjectOpening();

                LoadProject(RootDirectory, CurrentProject, StationName);
            }
            else
            {
                MessageBox.Show("Invalid project or station");
            }
        }

        private bool NewProjectAndStationMatchesExisting(OpenProjectData opd)
        {
            return RootDirectory == opd.BaseDirectory
                   && CurrentProject == opd.Project
                   && StationName == opd.ExistingStation;
        }
        #endregion

        /// <summary>
        /// Opens the import-station dialog on the current root directory, with this shell passed
        /// in.
        /// </summary>
        protected IEnumerable<IResult> ImportStation()
        {
            yield return Show.ScreenDialog<ImportStationViewModel>(
                                                                   new ImportStationViewModel(RootDirectory, this));
        }

        /// <summary>
        /// Caliburn guard for ImportStation: the action is enabled only for administrators.
        /// </summary>
        protected bool CanImportStation()
        {
            return Common.Security.IsAdministrator;
        }

        protected IEnumerable<IResult> Exit()
        {
            // Close here is the hiding method below, so Exit goes straight to the shutdown with
            // its forced-exit fallback.
            Close();
            yield break;
        }
        #region Security

        /// <summary>
        /// Wraps the current thread identity in a custom principal. If permission is denied, the
        /// error is only written to the console and startup carries on with the existing principal.
        /// </summary>
        protected void InitializeUserSecurity()
        {
            try
            {
                CustomPrincipal.Attach(Thread.CurrentPrincipal.Identity, Utilities.GetAppName(),
                                           new NoUserManager());
            }
            catch (SecurityException ex)
            {
                Console.WriteLine("{0}: Permission to set Principal is denied.",
                                  ex.GetType().Name);
            }
        }
        #endregion

        protected IEnumerable<IResult> ShowLicense()
        {
            yield return Show.Screen<LicenseControllerViewModel>(
                                                                 new LicenseControllerViewModel(licenseController));
        }

        public string CompanyName { get; protected set; }
        public string ApplicationName { get; protected set; }
        public string CurrentProject { get; protected set; }
        public string StationName { get; protected set; }
        /// <summary>
        /// Setting it also resets RootDirectory, so the two are equal until parsing changes
        /// RootDirectory.
        /// </summary>
        public string DefaultRootDirectory
        {
            get => defaultRootDirectory;
            set
            {
                defaultRootDirectory = value;
                RootDirectory = value;
            }
        }

        /// <summary>
        /// Changed by argument and settings parsing, and by the temp-path fallback in LoadProject.
        /// </summary>
        public string RootDirectory { get; private set; }

        /// <summary>
        /// Takes the first source that applies, in this order: a URI in the first argument, then
        /// parsed command-line arguments, then the saved application settings; the later sources
        /// are then ignored.
        /// </summary>
        protected void UpdateApplicationSettings()
        {
            // Element 0 of GetCommandLineArgs is the executable path, so it is skipped.
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();

            if (ParseUri(args))
                return;

            if (ParseArgs(args))
                return;

            var appSettings = new ApplicationSettings(CompanyName, ApplicationName);
            appSettings.Load();
            UpdateApplicationSettings(appSettings);

            // The saved value is a full path when the project lies outside the default root, or a
            // bare name otherwise. "D:\Work\Demo" gives root D:\Work and project Demo; "Demo"
            // leaves the root unchanged and gives project Demo.
            RootDirectory = ParseRootDirectory(appSettings.GeneralSettings.CurrentProject);
            CurrentProject = ParseProjectName(appSettings.GeneralSettings.CurrentProject);
            StationName = appSettings.GeneralSettings.StationName;
        }

        private void UpdateApplicationSettings(ApplicationSettings appSettings)
        {
        }

        /// <summary>
        /// Applies only when the first argument starts with "&lt;ApplicationName&gt;:", compared
        /// case-insensitively.
        /// </summary>
        private bool ParseUri(string[] args)
        {
            if (args.Length < 1 || !args[0].StartsWith(ApplicationName + ":", true, CultureInfo.InvariantCulture))
                return false;

            try
            {
                var uri = new Uri(args[0]);
                // Reads the query keys project, station and remoteMonitor; remote monitoring is
                // turned on only by the exact lowercase value "true".
                var nv  = HttpUtility.ParseQueryString(uri.Query);
                var p   = nv.Get("project");
                // Without a project key, or if any exception is thrown while parsing, it returns
                // false and resolution falls through to ParseArgs.
                if (p != null)
                {
                    RootDirectory = ParseRootDirectory(p);
                    CurrentProject = ParseProjectName(p);
                    StationName = nv.Get("station");
                    Config.IsRemoteMonitor = nv.Get("remoteMonitor") == "true";
                    return true;
                }
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Returns false when there are no arguments or the parser rejects them, which lets the
        /// saved settings be used.
        /// </summary>
        private bool ParseArgs(string[] args)
        {
            if (args == null || args.Length == 0) return false;

            var model = new NavViewArguments();
            if (!Parser.ParseArgumentsWithUsage(args, model)) return false;

            // A hyperlink option takes precedence over the project and station options and uses
            // the same query keys as ParseUri; remote monitoring still comes from the option, not
            // the link.
            if (!string.IsNullOrWhiteSpace(model.hyperlink))
            {
                var uri = new Uri(model.hyperlink);
                var nv  = HttpUtility.ParseQueryString(uri.Query);
                var p   = nv.Get("project");

                RootDirectory  = ParseRootDirectory(p);
                CurrentProject = ParseProjectName(p);
                StationName    = nv.Get("station");
            }
            else
            {
                RootDirectory  = ParseRootDirectory(model.project);
                CurrentProject = ParseProjectName(model.project);
                StationName    = model.station;
            }

            // Replay and remote-monitor flags are applied in both branches.
            IsReplay = model.replay;
            Config.IsRemoteMonitor = model.remoteMonitor;
            return true;
        }
        
        /// <summary>
        /// A rooted path yields its directory; anything else keeps the current RootDirectory.
        /// "C:\P\Demo" gives "C:\P"; a bare "Demo" or a null path keeps RootDirectory, because
        /// Path.IsPathRooted returns false for both.
        /// </summary>
        private string ParseRootDirectory(string projectPath)
        {
            return !Path.IsPathRooted(projectPath)
                       ? RootDirectory
                       : Path.GetDirectoryName(projectPath);
        }

        /// <summary>
        /// Returns the last path segment: "C:\P\Demo" gives "Demo", and a null path gives null.
        /// </summary>
        private static string ParseProjectName(string projectPath)
        {
            return Path.GetFileName(projectPath);
        }

        /// <summary>
        /// A station counts as existing exactly when the folder
        /// &lt;root&gt;\&lt;project&gt;\Local\&lt;station&gt; exists.
        /// </summary>
        private bool StationExists(string rootDirectoryIn, string projectName, string stationName)
        {
            return Directory.Exists(Path.Combine(rootDirectoryIn, projectName, "Local", stationName));
        }
        /// <summary>
        /// Points Config at &lt;RootDirectory&gt;\&lt;CurrentProject&gt; for StationName.
        /// SetRootProjectFolder must precede LoadStationSettings, which reads Station.xml from the
        /// local config folder derived from it.
        /// </summary>
        protected virtual void SetWorkingFolder()
        {
            var root = Path.Combine(RootDirectory, CurrentProject);
            Config.SetProjectName(CurrentProject);
            Config.SetStationName(StationName);
            Config.SetRootProjectFolder(root, StationName);
            Config.SetDefaultSharedProjectFolders(root);

            Directory.SetCurrentDirectory(root);

            LoadStationSettings();
        }

        /// <summary>
        /// Loads Station.xml and copies its online flag into Config.IsActive;
        /// OnStationSettingsUpdated copies it the other way.
        /// </summary>
        private void LoadStationSettings()
        {
            var path = Path.Combine(Config.LocalConfigProjectFolder, "Station.xml");
            StationSettings.Instance.LoadConfig(path);
            Config.SetIsActive(StationSettings.Instance.IsActiveOnline);
        }

        /// <summary>
        /// Writes Config.IsActive into Station.xml whenever Config or StationSettings reports an
        /// update.
        /// </summary>
        private void OnStationSettingsUpdated(object sender, EventArgs e)
        {
            var path = Path.Combine(Config.LocalConfigProjectFolder, "Station.xml");
            StationSettings.Instance.IsActiveOnline = Config.IsActive;
            StationSettings.Instance.SaveConfig(path);
        }

        /// <summary>
        /// Relaunches the entry executable for a project and station. Project "C:\P\Demo" with
        /// station "S1" gives the arguments "C:\P\Demo" /s:"S1" followed by the restarting flag. If
        /// there is no entry assembly, it returns without closing.
        /// </summary>
        private void Restart(string projectPath, string stationName)
        {
            var entry = Assembly.GetEntryAssembly();
            if (entry == null)
                return;

            var info = new System.Diagnostics.ProcessStartInfo(entry.Location)
                           {
                               Arguments = "\"" + projectPath + "\" /s:\"" + stationName + "\" " + WpfSingleInstance.RestartingFlag,
                               UseShellExecute = true,                        
                           };
            
            Trace.WriteLine("Relaunching Project: '" + projectPath + "' Station '" + stationName + "'");
            System.Diagnostics.Process.Start(info);
            // Set before Close so that CanClose skips the confirmation and OnDeactivate keeps the
            // modules loaded while only the workspace is unloaded.
            isRestarting = true;
            Close();
        }

        /// <summary>
        /// Records the project and station and saves them to the application settings first, so the
        /// selection is stored even if the station folder turns out not to exist.
        /// </summary>
        private void LoadProject(string rootDirectoryIn, string projectName, string stationName, bool initializing = false)
        {
            CurrentProject = projectName;
            StationName = stationName;

            new ApplicationSettings(CompanyName, ApplicationName)
                {
                    // Stores the full path only when the root differs from the default root, which
                    // matches how ParseRootDirectory reads it back on the next start.
                    GeneralSettings =
                        {
                            CurrentProject = rootDirectoryIn != defaultRootDirectory ? Path.Combine(rootDirectoryIn, projectName) : projectName,
                            StationName = StationName
                        }
                }.Save();

            // The initializing call comes from OnInitialize, before the view exists, so workspace
            // setup is left to OnViewLoaded. A missing station still points the working folder at
            // the project but loads no modules, leaving isProjectLoaded false so the startup
            // dialog is shown.
            if (initializing)
            {
                if (StationExists(rootDirectoryIn, projectName, stationName))
                {
                    SetWorkingFolder();
                    mainWindowTitleParams.ProjectName = Config.RootProjectFolder;
                    mainWindowTitleParams.StationName = StationName;
                    mainWindowTitleParams.IsRemoteMonitor = Config.IsRemoteMonitor;
                    mainWindowTitleParams.Refresh();
                    LoadModules();
                    isProjectLoaded = true;
                }
                else
                {
                    try
                    {
                        SetWorkingFolder();
                    }
                    catch
                    {
                        try
                        {
                            // If the project folder cannot be used, the working folder is moved to
                            // <temp>\<project>; a failure here is ignored as well.
                            RootDirectory = Path.GetTempPath();
                            SetWorkingFolder();
                        }
                        catch { }
                    }
                }
            }
            else
            {
                // A later, non-initializing load does the full sequence, including workspace
                // setup, because the view already exists.
                SetWorkingFolder();
                mainWindowTitleParams.ProjectName = Config.RootProjectFolder;
                mainWindowTitleParams.StationName = StationName;
                mainWindowTitleParams.IsRemoteMonitor = Config.IsRemoteMonitor;
                mainWindowTitleParams.Refresh();
                LoadModules();
                if (!workspaceInitialized)
                    InitializeWorkspace();
                LoadWorkspace();
                isProjectLoaded = true;
            }
        }

        /// <summary>
        /// Runs only when a project is loaded: the workspace is saved and closed first, then the
        /// explorer selection is cleared, then modules are unloaded.
        /// </summary>
        private void UnloadProject()
        {
            if (isProjectLoaded)
            {
                UnloadWorkspace();
                Explorer.ClearSelectedItem();
                UnloadModules();
            }
        }

        /// <summary>
        /// When the workspace manager removes a workspace, the matching conductor item is closed;
        /// exceptions during the close are ignored.
        /// </summary>
        private void WorkspaceManagerWorkspaceRemoved(object sender, EventArgs<WorkspaceViewModel> e)
        {
            if (e == null || e.Value == null) 
                return;

            try
            {
                DeactivateItem(e.Value, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Needs SetWorkingFolder to have run, because logging starts under
        /// LocalDataProjectFolder\Logs. Three full passes guarantee that every module finishes
        /// Loading before any Load, and every Load before any OnLoaded; a failing module is traced
        /// and the others continue.
        /// </summary>
        private void LoadModules()
        {
            var logger = IoC.Get<LogModule>();
            logger?.StartLogging(Path.Combine(Config.LocalDataProjectFolder, "Logs"));
            foreach (var lazy in Modules)
            {
                try
                {
                  Trace.WriteLine("Loading start" + lazy.Value.GetType().FullName);
                  lazy.Value.Loading();
                  Trace.WriteLine("Loading end" + lazy.Value.GetType().FullName);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
            foreach (var lazy in Modules)
            {
                try
                {
                    Trace.WriteLine("Load start" + lazy.Value.GetType().FullName);
                    lazy.Value.Load();
                    Trace.WriteLine("Load end" + lazy.Value.GetType().FullName);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
            foreach (var lazy in Modules)
            {
                try
                {
                    Trace.WriteLine("OnLoaded start" + lazy.Value.GetType().FullName);
                    lazy.Value.OnLoaded();
                    Trace.WriteLine("OnLoaded end" + lazy.Value.GetType().FullName);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }
       
        /// <summary>
        /// Two passes: every module's Unload runs before any OnUnloaded, and a failing module does
        /// not stop the others.
        /// </summary>
        private void UnloadModules()
        {
            foreach (var lazy in Modules)
            {
                try
                {
                    lazy.Value.Unload();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            foreach (var lazy in Modules)
            {
                try
                {
                    lazy.Value.OnUnloaded();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        #region Overrides

        /// <summary>
        /// Order matters: system setup, then resolving the project and station, then the
        /// initializing load. Version details and the configuration JSON are traced afterwards.
        /// </summary>
        protected override void OnInitialize()
        {
            InitializeSystem();
            UpdateApplicationSettings();
            LoadProject(RootDirectory, CurrentProject, StationName, true);

            workspaceManager.Removed += WorkspaceManagerWorkspaceRemoved;

            // Assumes an entry assembly exists, unlike Restart, which checks for null.
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            Trace.WriteLine("Product: " + info.ProductName);
            Trace.WriteLine("Version: " + $"{info.ProductVersion}{Environment.NewLine}{License.BuildInfo.BuildTimestampUtc:D}");
            Trace.WriteLine("Copyright: " + info.LegalCopyright);
            Trace.WriteLine(ToJson(applicationConfiguration));
        }

        /// <summary>
        /// With a loaded project, the workspace is set up now that the view exists. Otherwise the
        /// startup dialog is queued on the dispatcher so it appears after the view has loaded: true
        /// runs the Open wizard, false the New wizard, and null does nothing.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            if (isProjectLoaded)
            {
                InitializeWorkspace();
                LoadWorkspace();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                      {
                                                                          var result =
                                                                              DialogHelper.ShowDialog(
                                                                                                      new
                                                                                                              ProjectOnStartupViewModel(),
                                                                                                      settings:
                                                                                                      new Dictionary
                                                                                                              <string,
                                                                                                                      object
                                                                                                              >
                                                                                                                      {
                                                                                                                          {
                                                                                                                              "ShowInTaskbar",
                                                                                                                              true
                                                                                                                          }
                                                                                                                      });

                                                                          if (result == true)
                                                                          {
                                                                              Coroutine.BeginExecute(OpenProject()
                                                                                                         .GetEnumerator());
                                                                          }
                                                                          else if (result == false)
                                                                          {
                                                                              Coroutine.BeginExecute(NewProject()
                                                                                                         .GetEnumerator());
                                                                          }
                                                                      }));
            }
        }

        #endregion

        #region Initialization Helpers
        /// <summary>
        /// Every module's PreInitialize runs before any Initialize. These calls are not wrapped in
        /// try, so a module exception propagates and the flag stays false.
        /// </summary>
        protected virtual void InitializeWorkspace()
        {
            Trace.WriteLine("PreInitialize workspace");

            foreach (var module in Modules)
                module.Value.PreInitialize();

            Trace.WriteLine("PreInitialize workspace complete");

            Trace.WriteLine("Initialize workspace");

            foreach (var module in Modules)
                module.Value.Initialize();

            Trace.WriteLine("Initialize workspace complete");

            workspaceInitialized = true;
        }

        #endregion

        /// <summary>
        /// With a limit set, tools in the active workspace are counted by exact runtime type. At or
        /// above the limit, the first existing tool of that type is shown and the new model is
        /// dropped; for example, a limit of 1 with one open tool shows that one. A limit of 0 with
        /// none open shows nothing.
        /// </summary>
        public void ShowTool(ITool model, int? maxInstances = null)
        {
            if (model == null)
                return;

            if (maxInstances != null)
            {
                var toolCount = ActiveItem.Tools.Count(i => i.GetType() == model.GetType());

                if (toolCount >= maxInstances)
                {
                    var existingTool = ActiveItem.Tools.FirstOrDefault(i => i.GetType() == model.GetType());

                    if (existingTool != null)
                        ActiveItem.ShowTool(existingTool);

                    return;
                }
            }

            ActiveItem?.ShowTool(model);
        }

        /// <summary>
        /// Ignored once closing is set, so no workspace is activated while the shell shuts down.
        /// </summary>
        public override void ActivateItem(IWorkspace item)
        {
            if (closing)
                return;

            ActiveWorkspaceChanging?.Invoke(this, EventArgs.Empty);
            base.ActivateItem(item);
        }

        protected override void OnActivationProcessed(IWorkspace item, bool success)
        {
            ActiveWorkspaceChanged?.Invoke(this, EventArgs.Empty);
            base.OnActivationProcessed(item, success);
        }

        /// <summary>
        /// Records closing first so that later activation requests are ignored. A restart unloads
        /// only the workspace; a normal deactivation unloads the whole project. A close then starts
        /// the shutdown.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            closing = close;

            if (!isRestarting)
            {
                UnloadProject();
            }
            else
            {
                UnloadWorkspace();
            }

            if (close)
                Close();

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Hides the inherited Close member, so callers that use the ShellViewModel type get the
        /// shutdown with its fallback.
        /// </summary>
        public new void Close()
        {
            TryShutdownWithFallback();
        }

        // Prefer Application.Shutdown, but guarantee exit if the app is wedged.
        public static void TryShutdownWithFallback(int timeoutMs = 5000)
        {
            // Runs on a thread-pool thread so the caller is not blocked for the timeout. Shutdown
            // is invoked on the UI dispatcher; after timeoutMs (5000 ms by default), if the
            // process is still running, it exits with code 1.
            Task.Run(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); }); // Graceful WPF shutdown.
                }
                catch (Exception)
                {
                    // ignored
                }

                Thread.Sleep(timeoutMs); // Give code a chance to wrap-up or save stuff

                try
                {
                    if (!Process.GetCurrentProcess().HasExited)
                    {
                        Environment.Exit(1); // Forced terminate the process.
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// Reports true to the callback unless the confirmation coroutine was cancelled.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            Coroutine.BeginExecute(
                                   CanClose().GetEnumerator(),
                                   null,
                                   (s, e) => callback(!e.WasCancelled));
        }

        /// <summary>
        /// While restarting, it yields nothing, so the coroutine completes uncancelled and closing
        /// goes ahead without asking.
        /// </summary>
        private IEnumerable<IResult> CanClose()
        {
            if (isRestarting)
                yield break;
            yield return new ConfirmResult();
        }

        /// <summary>
        /// Shows an exit confirmation with Yes as the default button; any answer other than Yes
        /// marks the result cancelled.
        /// </summary>
        private class ConfirmResult : IResult
        {
            public event EventHandler<ResultCompletionEventArgs> Completed;

            public void Execute(CoroutineExecutionContext context)
            {
                var result = MessageBox.Show("Are you sure you want to exit?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.Yes);

                Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = result != MessageBoxResult.Yes });
            }
        }

        /// <summary>
        /// Adapts a common file dialog to a coroutine step; any result other than Ok completes as
        /// cancelled, which stops the coroutine.
        /// </summary>
        private class ShowCommonFileDialogResult : IResult
        {
            private readonly CommonFileDialog _commonDialog;

            public ShowCommonFileDialogResult(CommonFileDialog commonDialog)
            {
                _commonDialog = commonDialog;
            }

            public void Execute(CoroutineExecutionContext context)
            {
                var result = _commonDialog.ShowDialog();

                Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = result != CommonFileDialogResult.Ok });
            }

            public event EventHandler<ResultCompletionEventArgs> Completed;
        }

        /// <summary>
        /// Loads the manager's configuration, activates its active workspace, then lets each module
        /// load its workspace part; module exceptions are ignored.
        /// </summary>
        protected virtual void LoadWorkspace()
        {
            if (workspaceManager == null)
                return;

            workspaceManager.LoadConfig();

            ShowWorkspace(workspaceManager.ActiveWorkspace);

            foreach (var module in Modules)
            {
                try
                {
                    module.Value.LoadWorkspace();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Modules unload their workspace parts first, while the items are still open. The
        /// configuration is then saved and every item closed; ToArray takes a copy because closing
        /// removes items from Items.
        /// </summary>
        protected virtual void UnloadWorkspace()
        {
            foreach (var module in Modules)
            {
                try
                {
                    module.Value.UnloadWorkspace();
                }
                catch
                {
                }
            }

            if (workspaceManager == null)
                return;

            workspaceManager.SaveConfig();

            foreach (var i in Items.ToArray())
                DeactivateItem(i, true);
        }

        #region Tools and documents

        public void ShowWorkspace(IWorkspace model)
        {
            ActivateItem(model);
        }

        /// <summary>
        /// A null workspace or one that is already active is ignored; otherwise the manager is told
        /// first, then the shell activates the workspace.
        /// </summary>
        protected void ActivateWorkspace(WorkspaceViewModel workspace)
        {
            if (workspace == null || workspace.IsActive)
                return;

            workspaceManager.ActivateWorkspace(workspace);
            ShowWorkspace(workspace);
        }

        /// <summary>
        /// Reuses the cached dialog model while its window is open, with OK, Cancel and Reset
        /// buttons.
        /// </summary>
        protected IEnumerable<IResult> ManageWorkspaces()
        {
            if (manageWorkspacesViewModel == null)
                manageWorkspacesViewModel = new ManageWorkspacesViewModel(workspaceManager) { DialogButtons = DialogButtons.OKCancelReset };

            var result = new ShowSingleInstanceScreenResult<ManageWorkspacesViewModel>(manageWorkspacesViewModel, null,
                                                                                       new Dictionary<string, object>
                                                                                               {
                                                                                                       { "ShowInTaskbar", false },
                                                                                                       { "SizeToContent", SizeToContent.WidthAndHeight },
                                                                                                       { "ResizeMode", ResizeMode.CanResize }
                                                                                               })
                             {
                                     OnShutDown = (o) => { manageWorkspacesViewModel = null; }
                             };

            yield return result;
        }

        /// <summary>
        /// Caliburn guard for ManageWorkspaces; the action is always enabled.
        /// </summary>
        protected bool CanManageWorkspaces()
        {
            return true;
        }

        #endregion

        #region Alerts

        private Visibility alertsVisibility = Visibility.Collapsed;

        public BindableCollection<string> Alerts { get; } = new BindableCollection<string>();

        public Visibility AlertsVisibility
        {
            get => alertsVisibility;
            set
            {
                if (alertsVisibility == value) return;
                alertsVisibility = value;
                NotifyOfPropertyChange("AlertsVisibility");
            }
        }

        /// <summary>
        /// Posted to the captured dispatcher, so it can be called from any thread; the same message
        /// can be added more than once, and each call makes the alert area visible.
        /// </summary>
        public void AddAlert(string message)
        {
            dispatcher.InvokeWithoutBlocking(() =>
                                             {
                                                 Alerts.Add(message);
                                                 AlertsVisibility = Visibility.Visible;
                                             });
        }

        /// <summary>
        /// Hides the alert area and discards every stored message.
        /// </summary>
        public void CloseAlerts()
        {
            AlertsVisibility = Visibility.Collapsed;
            Alerts.Clear();
        }
        #endregion
        /// <summary>
        /// Explicit IShell implementation that exposes the conductor's active workspace.
        /// </summary>
        IWorkspace IShell.ActiveItem => ActiveItem;

        public bool IsReplay { get; protected set; }

        /// <summary>
        /// Recursive project copy used by ProjectSaveAs; CanCopyDir decides which folders are left
        /// out.
        /// </summary>
        private static class CopyProject
        {
            public static void Copy(string sourceDirectory, string targetDirectory)
            {
                DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
                DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

                CopyAll(diSource, diTarget, false);
            }

            /// <summary>
            /// Skips the Data, State and Working folders that sit directly inside a station folder,
            /// and Shared\Data. For example, &lt;project&gt;\Local\S1\State is skipped while
            /// &lt;project&gt;\Local\S1\Config is copied. Names are compared with ==, which is
            /// case-sensitive.
            /// </summary>
            private static bool CanCopyDir(DirectoryInfo directoryInfo)
            {
                if (directoryInfo.Parent?.Parent?.Name == "Local")
                {
                    string name = directoryInfo.Name;
                    switch (name)
                    {
                        case "Data":
                        case "State":
                        case "Working":
                            return false;
                    }
                }

                if (directoryInfo.Parent?.Name == "Shared" && directoryInfo.Name == "Data")
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// With overwrite false, copying onto an existing file throws, which is why
            /// ProjectSaveAs requires an empty destination. Files are copied before subfolders, and
            /// excluded folders are never created in the target.
            /// </summary>
            private static void CopyAll(DirectoryInfo source, DirectoryInfo target, bool overwrite)
            {
                Directory.CreateDirectory(target.FullName);

                // Copy each file into the new directory.
                foreach (FileInfo fi in source.GetFiles())
                {
                    fi.CopyTo(Path.Combine(target.FullName, fi.Name), overwrite);
                }

                // Copy each subdirectory using recursion.
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    if (!CanCopyDir(diSourceSubDir))
                        continue;

                    DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                    CopyAll(diSourceSubDir, nextTargetSubDir, overwrite);
                }
            }
        }
    }
}
