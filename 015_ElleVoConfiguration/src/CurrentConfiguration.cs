/*
 * Holds the application's four configuration sets (project, preferences, environmental and
 * operational parameters) as a composable module, loading each from its own XML file and saving
 * them back. Load reads all four in a fixed order, and each loader traces and swallows its own
 * failures. OnLoaded then registers a configuration report and raises ConfigurationChanged, so
 * listeners see the loaded state. Instance save methods wrap static overloads that take an
 * explicit object and path, so code such as wizard pages can write a configuration it built
 * itself. Initialize adds menu, ribbon and explorer entries, and all of them open
 * ConfigurationViewModel bound to this instance.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Configuration.Reports;
using ElleVo.Configuration.ViewModels;
using ElleVo.Configuration.LocalizedResources;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using LanguageResources = ElleVo.Framework.LocalizedResources.Strings;

namespace ElleVo.Configuration
{
    /// <summary>
    /// Exported under both IModule and IProjectConfiguration, so the same class serves as a
    /// loadable module and as the configuration source that other parts import.
    /// </summary>
    [Export(typeof(IModule))]
    [Export(typeof(IProjectConfiguration))]
    [ModuleMetadataAttribute(15)]
    public class CurrentConfiguration : ModuleBase, IProjectConfiguration
    {
        /// <summary>
        /// The project and preferences names are used as bare file names. The environmental and
        /// operational names are combined with Config.LocalConfigProjectFolder, so the two pairs
        /// are not resolved against the same folder.
        /// </summary>
        private const string ProjectFilename = "Project.xml";
        private const string PreferencesFilename = "Preferences.xml";
        private const string EnvironmentalParametersFilename = "EnvironmentalParameters.xml";
        private const string OperationalParametersFileName = "OperationalParameters.xml";

        public ProjectConfiguration ProjectConfiguration { get; protected set; }

        public Preferences Preferences { get; protected set; }

        public EnvironmentalParameters EnvironmentalParameters { get; protected set; }

        public OperationalParameters OperationalParameters { get; protected set; }

        /// <summary>
        /// Assigned and registered with ControlServiceLocator in OnLoaded. Unload removes this same
        /// instance, so it must not be replaced between those two calls.
        /// </summary>
        [Export(typeof(INavViewReportCreator))]
        private INavViewReportCreator reportCreator;

        /// <summary>
        /// Seeds every configuration object with defaults, so the properties are non-null before
        /// Load runs and usable in the fresh instance NewProjectPages builds.
        /// </summary>
        private CurrentConfiguration()
        {
            this.Preferences = new Preferences();
            this.EnvironmentalParameters = new EnvironmentalParameters();
            this.ProjectConfiguration = new ProjectConfiguration();
            this.OperationalParameters = new OperationalParameters();
        }

        public static String GetProjectConfigurationFilePath()
        {
            return ProjectFilename;
        }

        /// <summary>
        /// If LoadDocument returns null, the current settings are kept, and any exception is only
        /// traced. projectName is assigned after the try block, so it overrides whatever name the
        /// file held, even when loading failed.
        /// </summary>
        public void LoadProjectConfig(string projectName, string stationName)
        {
            try
            {
                XElement element = XDocumentHelper.LoadDocument(GetProjectConfigurationFilePath(), "Config");
                if (element != null)
                {
                    this.ProjectConfiguration.FromXElement(element.Element("ProjectConfiguration"));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load project configuration: {ex.Message}");
            }
            this.ProjectConfiguration.ProjectName = projectName;
        }

        /// <summary>
        /// Swallows and traces any failure from the static overload, so callers get no signal that
        /// the file was not written.
        /// </summary>
        internal void SaveProjectConfiguration()
        {
            try
            {
                SaveProjectConfiguration(this.ProjectConfiguration, GetProjectConfigurationFilePath());
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save project configuration: {ex.Message}");
            }
        }

        /// <summary>
        /// Wraps the settings in a Config root with a Version attribute, using the same root and
        /// child names LoadProjectConfig looks for. Unlike the instance wrapper, this lets
        /// exceptions propagate, and a null filePath falls back to the default project file.
        /// </summary>
        public static void SaveProjectConfiguration(ProjectConfiguration config, string filePath = null)
        {
            if (filePath == null)
            {
                filePath = GetProjectConfigurationFilePath();
            }

            XElement element = new XElement("Config",
                    new XAttribute("Version", "1.0"),
                    config.ToXElement("ProjectConfiguration")
                    );

            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Configuration"), element);
        }

        /// <summary>
        /// Replaces the current settings with a new object built from config, then saves, and only
        /// then raises ConfigurationChanged, so handlers run after the save was attempted. A failed
        /// save is only traced, and the event is still raised.
        /// </summary>
        public void UpdateProjectConfiguration(ProjectConfiguration config)
        {
            this.ProjectConfiguration = new ProjectConfiguration(config);

            this.SaveProjectConfiguration();
            this.NotifyConfigurationChanged();
        }

        public static String GetPreferencesFilePath()
        {
            return PreferencesFilename;
        }

        internal void SavePreferences()
        {
            try
            {
                SavePreferences(this.Preferences, GetPreferencesFilePath());
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save preferences: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes preferences directly as the document root, with no Config wrapper, matching the
        /// root name LoadPreferences expects. Exceptions reach the caller.
        /// </summary>
        public static void SavePreferences(Preferences preferences, string filePath = null)
        {
            if (filePath == null)
            {
                filePath = GetPreferencesFilePath();
            }

            XElement element = preferences.ToXElement("Preferences");
            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Preferences"), element);
        }

        /// <summary>
        /// Unlike LoadProjectConfig, any failure discards the current preferences and falls back to
        /// a default instance, so an unreadable file resets preferences rather than keeping earlier
        /// values.
        /// </summary>
        public void LoadPreferences()
        {
            try
            {
                XElement element = XDocumentHelper.LoadDocument(GetPreferencesFilePath(), "Preferences");
                this.Preferences = new Preferences(element);
            }
            catch (Exception ex)
            {
                this.Preferences = new Preferences();
                Trace.WriteLine($"Failed to load preferences: {ex.Message}");
            }
        }

        public static string GetEnvironmentalParametersFilePath()
        {
            return Path.Combine(Config.LocalConfigProjectFolder, EnvironmentalParametersFilename);
        }

        internal void SaveEnvironmentalParameters()
        {
            try
            {
                SaveEnvironmentalParameters(this.EnvironmentalParameters, GetEnvironmentalParametersFilePath());
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save environmental parameters: {ex.Message}");
            }
        }

        /// <summary>
        /// Same shape as SavePreferences: the root is named EnvironmentalParameters, a null path
        /// defaults to the file in the local project folder, and exceptions propagate.
        /// </summary>
        public static void SaveEnvironmentalParameters(EnvironmentalParameters environmentalParameters, string filePath = null)
        {
            if (filePath == null)
            {
                filePath = GetEnvironmentalParametersFilePath();
            }

            XElement element = environmentalParameters.ToXElement("EnvironmentalParameters");
            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Environmental Data"), element);
        }

        /// <summary>
        /// A failed read replaces the parameters with defaults. If LoadDocument returns null, the
        /// constructor's null check also leaves every value at its default.
        /// </summary>
        public void LoadEnvironment()
        {
            try
            {
                XElement element = XDocumentHelper.LoadDocument(GetEnvironmentalParametersFilePath(), "EnvironmentalParameters");
                this.EnvironmentalParameters = new EnvironmentalParameters(element);
            }
            catch (Exception ex)
            {
                this.EnvironmentalParameters = new EnvironmentalParameters();
                Trace.WriteLine($"Failed to load environment: {ex.Message}");
            }
        }

        public static string GetOperationalParametersFilePath()
        {
            return Path.Combine(Config.LocalConfigProjectFolder, OperationalParametersFileName);
        }

        internal void SaveOperationalParameters()
        {
            try
            {
                SaveOperationalParameters(this.OperationalParameters, GetOperationalParametersFilePath());
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save operational parameters: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the stale-data age under an OperationalParameters root, the name
        /// LoadOperationalParameters expects. A null path defaults to the project-folder file.
        /// </summary>
        public static void SaveOperationalParameters(OperationalParameters operationalParameters, string filePath = null)
        {
            if (filePath == null)
            {
                filePath = GetOperationalParametersFilePath();
            }

            XElement element = operationalParameters.ToXElement("OperationalParameters");
            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Operational Parameters"), element);
        }

        public void LoadOperationalParameters()
        {
            try
            {
                XElement element = XDocumentHelper.LoadDocument(GetOperationalParametersFilePath(), "OperationalParameters");
                this.OperationalParameters = new OperationalParameters(element);
            }
            catch (Exception ex)
            {
                this.OperationalParameters = new OperationalParameters();
                Trace.WriteLine($"Failed to load operational parameters: {ex.Message}");
            }
        }

        /// <summary>
        /// Notify about changes of the current configuration.
        /// </summary>
        /// <remarks>
        /// Since this is a module it is always available.
        /// </remarks>
        public event EventHandler<EventArgs> ConfigurationChanged;

        /// <summary>
        /// Reads the event into a local first, so a subscriber removed on another thread between
        /// the check and the call cannot cause a null invocation. An exception from a handler is
        /// swallowed, and any handlers later in the invocation list are then not called.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            EventHandler<EventArgs> handler = ConfigurationChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        /// <summary>
        /// Each loader catches its own exceptions, so one unreadable file never stops the remaining
        /// sets from loading.
        /// </summary>
        public override void Load()
        {
            this.LoadProjectConfig(Config.ProjectName, Config.StationName);
            this.LoadPreferences();
            this.LoadEnvironment();
            this.LoadOperationalParameters();
        }

        public override void OnLoaded()
        {
            // The factory lambda reads ProjectConfiguration and Preferences when a report is
            // created, not now, so a report reflects settings replaced later by
            // UpdateProjectConfiguration or a reload.
            this.reportCreator = new NavViewReportCreator(() => new ConfigurationReport(ProjectConfiguration, Preferences))
            {
                Name = "Configuration Report",
                Description = "Project configuration parameters"
            };
            ControlServiceLocator.Instance.AddItem(typeof(INavViewReportCreator), this.reportCreator);
            // Raised after registration, so subscribers receive the state Load just read.
            this.NotifyConfigurationChanged();
        }

        public override void Unload()
        {
            ControlServiceLocator.Instance.RemoveItem(typeof(INavViewReportCreator), this.reportCreator);
        }

        public override void OnUnloaded()
        {
        }

        /// <summary>
        /// Each UI host is optional and checked for null. Menu.First and Explorer.First throw
        /// InvalidOperationException when no Setup entry exists, so that entry must already exist
        /// when this runs.
        /// </summary>
        public override void Initialize()
        {
            if (this.Menu != null)
            {
                this.Menu.First(x => x.Header == LanguageResources.SetupMenu)
                    .Add(new MenuItem(Strings.Configuration, OpenConfiguration)
                        .WithUISymbol("@", "Webdings"));
            }

            if (this.Ribbon != null)
            {
                GroupData projectGroup = this.Ribbon.FindOrCreateGroup(LanguageResources.Setup, LanguageResources.ProjectGroup);
                // One 16-pixel image serves as both the small button image and the tooltip image.
                BitmapImage configIcon16 = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Personalization.png"));
                projectGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = Strings.Configuration,
                    Command = new DelegateResultCommand(OpenConfiguration),
                    SmallImageSource = configIcon16,
                    LargeImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Personalization.png")),
                    ToolTipTitle = "Configure project, units and formats",
                    ToolTipDescription = "Configure project, units and formats",
                    ToolTipImageSource = configIcon16,
                    KeyTip = "P"
                });

                // Home tab, general group
                GroupData generalGroup = this.Ribbon.FindOrCreateGroup(LanguageResources.Home, "General", 100);
                // This button opens the project folder in Explorer rather than the configuration
                // dialog.
                generalGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Project Folder",
                    Command = new RelayCommand(param => this.OpenProjectFolder()),
                    KeyTip = "PF",
                });
            }

            if (this.Explorer != null)
            {
                // The explorer item builds a fresh ConfigurationViewModel on each open with OK and
                // Cancel only. The menu and ribbon go through OpenConfiguration, which also offers
                // Apply.
                this.Explorer.First(x => x.DisplayName == LanguageResources.Setup)
                    .Add(new ExplorerItem(Strings.Configuration, () => new ConfigurationViewModel(this) { DialogButtons = DialogButtons.OkCancel }, null).WithUISymbol("@", "Webdings")
                    );
            }
        }

        /// <summary>
        /// Runs as a Caliburn.Micro coroutine, so nothing happens until the framework enumerates it
        /// and executes the yielded dialog result.
        /// </summary>
        private IEnumerable<IResult> OpenConfiguration()
        {
            var viewModel = new ConfigurationViewModel(this)
            {
                DialogButtons = DialogButtons.ApplyOkCancel
            };

            // The dictionary sets window properties by name: hidden from the taskbar, resizable,
            // and sized to its content.
            yield return Show.ScreenDialog(viewModel, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar",false },
                { "ResizeMode", ResizeMode.CanResize },
                { "SizeToContent", SizeToContent.WidthAndHeight}
            });
        }

        private void OpenProjectFolder()
        {
            // Quoting the path keeps folders with spaces intact, and /select makes Explorer open
            // the parent folder with this folder highlighted.
            Process.Start("explorer.exe", @"/select,""" + Config.LocalConfigProjectFolder + @"""");
        }

        public override IEnumerable<IWizardScreen> NewProjectPages
        {
            get
            {
                // Builds a new default-filled instance on every get instead of using the loaded
                // one, and both wizard pages receive that same instance.
                CurrentConfiguration configuration = new CurrentConfiguration();
                return new List<IWizardScreen>
                {
                    new ProjectConfigurationWizardPageViewModel(configuration),
                    new PreferencesWizardPageViewModel(configuration)
                };
            }
        }

        /// <summary>
        /// Public mutable statics that default to all pages and all unit types. Any code can narrow
        /// them, and the change applies to every later reader.
        /// </summary>
        public static ProjectWizardPageOptions ProjectWizardPageOptionsMask = ProjectWizardPageOptions.AllPages;

        public static UnitTypeOptions UnitTypesMask = UnitTypeOptions.All;
    }
}
