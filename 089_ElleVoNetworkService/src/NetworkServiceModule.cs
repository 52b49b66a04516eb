/*
 * Hosts the network services inside the application shell. The constructor saves the configuration
 * to NetworkServices.xml whenever the controller raises ConfigChanged. OnLoaded loads that file,
 * starts the controller's asynchronous load and creates the JSON publisher. Initialize adds ribbon
 * buttons for JSON publisher setup and status, remote workspace setup and chat. Load and save
 * errors are traced, not thrown, so a missing or unreadable file leaves the controller at its
 * defaults.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NetworkService.Chat.ViewModels;
using ElleVo.NetworkService.DataLinks.ViewModels;
using ElleVo.NetworkService.Json.Models;
using ElleVo.NetworkService.Json.ViewModels;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.RemoteWorkspace.ViewModels;
using ElleVo.ResourceLibrary.fa;

namespace ElleVo.NetworkService
{
    [System.ComponentModel.Composition.Export(typeof(IModule))]
    [ElleVo.Framework.ModuleMetadata(10000, null)]
    public class NetworkServiceModule : ModuleBase
    {
        private const string ConfigFilename = "NetworkServices.xml";
        private readonly IWebServiceController navViewNetworkService;
        private JsonPublisher jsonPublisher;

        [ImportingConstructor]
        private NetworkServiceModule(IWebServiceController navViewNetworkService)
        {
            this.navViewNetworkService = navViewNetworkService;
            // Every configuration change rewrites the whole file, so the file follows the
            // controller without an explicit save step.
            navViewNetworkService.ConfigChanged += (o, e) => SaveConfig();
        }

        /// <summary>
        /// Combined with the project folder on each read, so the path follows the current
        /// LocalConfigProjectFolder.
        /// </summary>
        private string WorkingFilePath => Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, ConfigFilename);

        /// <summary>
        /// A null filePath falls back to WorkingFilePath, so callers can also export to another
        /// location.
        /// </summary>
        public void SaveConfig(string filePath = null)
        {
            filePath ??= WorkingFilePath;

            try
            {
                // The whole controller is serialized under a single "Config" element, the same
                // root name LoadConfig asks for.
                ElleVo.Common.Helpers.XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Network Services"), navViewNetworkService.ToXElement("Config"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save network services config file: {ex.Message}");
            }
        }

        public void LoadConfig(string filePath)
        {
            filePath ??= WorkingFilePath;

            try
            {
                // Hands the "Config" element to the controller's FromXElement, which applies the
                // saved settings.
                XDocumentHelper.LoadDocument(filePath, "Config", navViewNetworkService.FromXElement);

            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load network services config file: {ex.Message}");
            }
        }

        public override void Load()
        {
        }

        public override void OnLoaded()
        {
            // The configuration is read before LoadAsync starts, so the controller loads with the
            // saved settings.
            LoadConfig(WorkingFilePath);

            // LoadAsync runs on the thread pool and is not awaited, so OnLoaded returns before
            // network loading finishes.
            Task.Run(() =>
            {
                navViewNetworkService.LoadAsync();
            });

            // The publisher exists only after OnLoaded, and the JSON configure and view commands
            // pass this field to their view models.
            jsonPublisher = new JsonPublisher();
            jsonPublisher.OnLoaded();
        }

        public override void Unload()
        {
            navViewNetworkService.Unload();
            // The null check covers an Unload that happens without an earlier OnLoaded.
            jsonPublisher?.Unload();
        }

        public override void OnUnloaded()
        {
        }

        public override void Initialize()
        {
            // The controller gets the shell before the ribbon is built, and Initialize returns
            // early with no buttons when Shell.Ribbon is null.
            navViewNetworkService.Initialize(Shell);

            var ribbon = Shell.Ribbon;
            if (ribbon != null)
            {
                var iconSource = ImageAwesome.CreateImageSource(ElleVo.ResourceLibrary.fa.FontAwesomeIcon.Share, Brushes.Black);

                var setupJson = ribbon.FindOrCreateGroup(Strings.Setup, Strings.ConfigureGroup);
                setupJson.ControlDataCollection.Add(new ButtonData
                {
                    Label = "JSON",
                    Command = new DelegateResultCommand(ConfigureJsonController, CanConfigureJsonController),
                    ToolTipTitle = "Configure Shared JSON publisher",
                    SmallImageSource = iconSource,
                    ToolTipImageSource = iconSource,
                    KeyTip = "J"
                });

                var viewJson = ribbon.FindOrCreateGroup(Strings.View, Strings.Windows);
                viewJson.ControlDataCollection.Add(new ButtonData
                {
                    Label = "JSON",
                    Command = new DelegateResultCommand(ViewJsonController, null),
                    ToolTipTitle = "Show Shared JSON Publisher",
                    SmallImageSource = iconSource,
                    ToolTipImageSource = iconSource,
                    KeyTip = "J"
                });

                // This second group of buttons relies on the Ribbon property rather than the local
                // ribbon variable, so it is added only when Ribbon is set too.
                if (Ribbon is not null)
                {
                    var setupAssetServices = Ribbon.FindOrCreateGroup(Strings.Setup, "Workspaces");
                    // The remote workspace button is not added at all while HidePosition is set.
                    if (!SecurityViewModel.HidePosition)
                    {
                        setupAssetServices.ControlDataCollection.Add(new ButtonData
                        {
                            Id = "remoteWorkspaceCfg",
                            Label = "Remote",
                            Command = new DelegateResultCommand(ConfigureRemoteWorkspace, CanConfigureRemoteWorkspace),
                            SmallImageSource = null,
                            ToolTipTitle = "Configure Remote Workspaces",
                            ToolTipDescription = "Configure remote stations workspaces",
                            KeyTip = "R"
                        });
                    }

                    var views = Ribbon.FindOrCreateGroup(Strings.View, Strings.WindowsGroup);
                    views.ControlDataCollection.Add(new ButtonData
                    {
                        Label = "Chat",
                        Command = new DelegateResultCommand(ChatView, null),
                        ToolTipTitle = "NavView station chat",
                        ToolTipDescription = "Add chat view view",
                        KeyTip = "C",
                        Id = "showChatBtn"
                    });
                }
            }
        }

        /// <summary>
        /// Only administrators may open the JSON publisher configuration; viewing its status has no
        /// check.
        /// </summary>
        internal static bool CanConfigureJsonController()
        {
            return Security.IsAdministrator;
        }

        private System.Collections.Generic.IEnumerable<IResult> ConfigureJsonController()
        {
            yield return Show.ScreenDialog<JsonPublisherConfigViewModel>(new JsonPublisherConfigViewModel(jsonPublisher));
        }

        private System.Collections.Generic.IEnumerable<IResult> ViewJsonController()
        {
            yield return Show.Screen<JsonPublisherStatusViewModel>(new JsonPublisherStatusViewModel(jsonPublisher));
        }

        private bool CanConfigureRemoteWorkspace()
        {
            // Needs supervisor rights and a loaded RepositoryCache on the controller.
            return Security.IsSupervisor && (navViewNetworkService?.RepositoryCache != null);
        }

        internal static System.Collections.Generic.IEnumerable<IResult> ConfigureRemoteWorkspace()
        {
            // A single-instance dialog owned by the main window, sized to its content, not
            // resizable and kept off the taskbar.
            var config = new ShowSingleInstanceScreenResult<ConfigureRemoteWorkspaceViewModel>(null, new System.Collections.Generic.Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"Owner", Application.Current.MainWindow},
                {"SizeToContent", SizeToContent.WidthAndHeight},
                {"ResizeMode", ResizeMode.NoResize}
            });

            yield return config;
        }

        internal static System.Collections.Generic.IEnumerable<IResult> ChatView()
        {
            yield return Show.Tool<ChatViewModel>(1);
        }

    }

}
