/*
 * Plugs guidance features into the host application. Load fills the injected user guidance service
 * from the per-project user file, registers its guidance object, the shared GuidanceDtm instance
 * and its real-time data source, and hooks the service's change events so that every change
 * rewrites that file. OnLoaded adds a calculations text item and builds the map collection view
 * models from all IGuidanceServiceEx instances, and Unload and OnUnloaded undo these steps.
 * Initialize adds ribbon buttons and an explorer item that open the configuration dialog and the
 * tracking and offline tools. Unload disposes the view models that OnLoaded creates, so it depends
 * on OnLoaded having run.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.BigTextView.Models;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;

namespace ElleVo.Guidance
{
    [Export(typeof(IModule))]
    [ModuleMetadata(Order = 50)]
    public class GuidanceModule : ModuleBase
    {
        /// <summary>
        /// Both names are joined to Config.LocalConfigProjectFolder by the path properties below;
        /// only the user file is read and written in this class.
        /// </summary>
        internal const string ConfigFilename = "Guidance.xml";
        internal const string UserConfigFileName = "UserGuidance.xml";

        #region Private Fields

        /// <summary>
        /// Load, OnLoaded, Unload and OnUnloaded check this import for null before using it, but
        /// the ribbon and explorer commands use it directly.
        /// </summary>
        [Import]
        private UserGuidanceService userGuidanceService;
        [Import]
        private IGuidanceObjectService guidanceObjectService;
        [Import]
        private ITextItemService textItemService;
        /// <summary>
        /// Set in OnLoaded only when both the user guidance service and the text item service are
        /// present; Unload removes it only when it is non-null.
        /// </summary>
        private GuidanceCalculationsTextItem userGuidanceTextItem;
        /// <summary>
        /// The three map view models are created in OnLoaded and disposed in Unload without null
        /// checks.
        /// </summary>
        private GuidanceMapCollectionViewModel mapCollectionViewModel;
        private GuidanceMap3DCollectionViewModel map3dCollectionViewModel;
        private GuidanceMap3DxCollectionViewModel map3dxCollectionViewModel;

        #endregion

        #region Private Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        private GuidanceModule()
        {
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the full file path.
        /// </summary>
        private string WorkingFilePath
        {
            get { return System.IO.Path.Combine(Config.LocalConfigProjectFolder, ConfigFilename); }
        }

        private string UserWorkingFilePath
        {
            // Load reads from this path, and SaveUserConfig writes to it when no path is given.
            get { return System.IO.Path.Combine(Config.LocalConfigProjectFolder, UserConfigFileName); }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Loads the User instance using the configuration in the specified configuration <paramref name="filePath"/>.
        /// Note: Public to allow unit testing.
        /// </summary>
        /// <param name="filePath">The file name.</param>
        public void LoadUserConfig(string filePath)
        {
            // Any exception is traced and swallowed, so Load goes on with whatever state the
            // service already holds.
            try
            {
                // The element named "Service" is handed to the service's FromXElement, the same
                // name SaveUserConfig writes, so a saved file can be loaded back.
                XDocumentHelper.LoadDocument(filePath, "Service", userGuidanceService.FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("Failed to load guidance configuration file: {0}", e.Message));
            }
        }

        /// <summary>
        /// Saves the instance configuration to the specified configuration <paramref name="filePath"/> file.
        /// Note: Public to allow unit testing.
        /// </summary>
        /// <param name="filePath">The file name.</param>
        public void SaveUserConfig(string filePath = null)
        {
            try
            {
                var stopwatch = new Stopwatch();
                // A null path falls back to the user working file; this is the case the change
                // handler relies on.
                if (filePath == null)
                    filePath = UserWorkingFilePath;

                // The file gets a comment node followed by the whole service serialized under a
                // "Service" element.
                XDocumentHelper.SaveDocument(filePath, new XComment("Northwind User Guidance Configuration"),
                    userGuidanceService.ToXElement("Service"));

                stopwatch.Stop();
            }
            catch (Exception e)
            {
                // Errors are traced rather than thrown, so a failed save raised from a change
                // event does not reach the code that fired the event.
                Trace.WriteLine(String.Format("Failed to save guidance configuration: {0}", e.Message));
            }
        }

        #endregion

        #region ModuleBase Overrides

        public override void Load()
        {
            if (userGuidanceService != null)
            {
                // The file is read before the change handlers are attached, so filling the service
                // from disk cannot trigger a save back to the same file.
                LoadUserConfig(UserWorkingFilePath);
                userGuidanceService.Load();
                // All three events share one handler, which rewrites the entire user file.
                userGuidanceService.ConfigChanged += OnUserGuidanceServiceConfigChanged;
                userGuidanceService.ItemAdded += OnUserGuidanceServiceConfigChanged;
                userGuidanceService.ItemRemoved += OnUserGuidanceServiceConfigChanged;

                if (guidanceObjectService != null)
                {
                    // OnUnloaded clears the whole object service, which removes both items added
                    // here.
                    guidanceObjectService.AddItem(userGuidanceService.GuidanceObject);
                    guidanceObjectService.AddItem(GuidanceDtm.Instance);
                }

                // Unload removes this same data source.
                RealTimeObservationService.Instance.AddDataSource(userGuidanceService.DataSource);
            }
        }

        public override void OnLoaded()
        {
            if (userGuidanceService != null)
            {
                userGuidanceService.OnLoaded();

                if (textItemService != null)
                {
                    // The item is kept in a field so that Unload can remove it from the service
                    // and clean it up.
                    userGuidanceTextItem = new GuidanceCalculationsTextItem(userGuidanceService);
                    textItemService.Add(userGuidanceTextItem);
                }
            }

            // Load the Maps
            mapCollectionViewModel = new GuidanceMapCollectionViewModel(IoC.GetAll<IGuidanceServiceEx>());
            // Each map view model gets its own IoC.GetAll result, and all three are built even
            // when the user guidance service was not imported.
            map3dCollectionViewModel = new GuidanceMap3DCollectionViewModel(IoC.GetAll<IGuidanceServiceEx>());
            map3dxCollectionViewModel = new GuidanceMap3DxCollectionViewModel(IoC.GetAll<IGuidanceServiceEx>());
        }

        public override void Unload()
        {
            if (userGuidanceService != null)
            {
                // The data source is removed and the handlers are detached before the service's
                // Unload, so no save runs while the service tears down.
                RealTimeObservationService.Instance.RemoveDataSource(userGuidanceService.DataSource);
                userGuidanceService.ConfigChanged -= OnUserGuidanceServiceConfigChanged;
                userGuidanceService.ItemAdded -= OnUserGuidanceServiceConfigChanged;
                userGuidanceService.ItemRemoved -= OnUserGuidanceServiceConfigChanged;

                if (textItemService != null && userGuidanceTextItem != null)
                {
                    // The item is taken out of the text item service before Cleanup is called on
                    // it.
                    textItemService.Remove(userGuidanceTextItem);
                    userGuidanceTextItem.Cleanup();
                }                 
                userGuidanceService.Unload();
            }

            // These calls assume OnLoaded has already created all three view models.
            mapCollectionViewModel.Dispose();
            map3dCollectionViewModel.Dispose();
            map3dxCollectionViewModel.Dispose();
        }

        public override void OnUnloaded()
        {
            // The service is resolved through IoC here, not through the imported field, and every
            // item it holds is cleared, not only the two that Load added.
            IoC.Get<IGuidanceObjectService>().Clear();
            if (userGuidanceService != null)
                userGuidanceService.OnUnloaded();
        }

        public override void Initialize()
        {
            // A null filter means no filtering, so the ribbon and explorer entries are added
            // unconditionally.
            var uiFilter = IoC.Get<IUiFilter>();

            // Menu
            if (this.Menu != null && uiFilter != null)
            {
                // Only the filter is consulted here; this method adds no menu items.
                uiFilter.CanAddToMenu(this);
            }
            // Ribbon
            if (this.Ribbon != null)
            {
                if (uiFilter == null || uiFilter.CanAddToRibbon(this))
                {
                    // The Configure group sits on the Setup tab at position 0 and holds the button
                    // that opens the configuration dialog.
                    var setupRibbonGroupData = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Setup,
                        ElleVo.Framework.LocalizedResources.Strings.ConfigureGroup, 0);
                    // Configure
                    setupRibbonGroupData.ControlDataCollection.Add(new ButtonData
                    {
                        Label = LocalizedResources.Strings.GuidanceCalculations,
                        Command = new DelegateResultCommand(ConfigureGuidanceEx, CanConfigureGuidance),
                        SmallImageSource = new IconGuidance().GetImageSource(),
                        ToolTipTitle = "Guidance",
                        ToolTipDescription = "Guidance",
                        ToolTipImageSource = new IconGuidance().GetImageSource(),
                        KeyTip = "R"
                    });

                    // View
                    var viewRibbonGroupData = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.View,
                        ElleVo.Framework.LocalizedResources.Strings.Windows, 0);
                    // View GuidanceTracking
                    viewRibbonGroupData.ControlDataCollection.Add(new ButtonData
                    {
                        Label = LocalizedResources.Strings.GuidanceTracking,
                        Command = new DelegateResultCommand(ViewGuidanceTracking, CanViewGuidanceTracking),
                        SmallImageSource = new IconGuidance().GetImageSource(),
                        ToolTipTitle = LocalizedResources.Strings.GuidanceTracking,
                        ToolTipDescription = LocalizedResources.Strings.GuidanceTrackingToolTip,
                        ToolTipImageSource = new IconGuidance().GetImageSource(),
                        KeyTip = "T"
                    });
                    // View Offline
                    viewRibbonGroupData.ControlDataCollection.Add(new ButtonData
                    {
                        Label = LocalizedResources.Strings.OffLine,
                        Command = new DelegateResultCommand(ViewOfflineDisplay, CanViewOfflineDisplay),
                        SmallImageSource = new IconGuidance().GetImageSource(),
                        ToolTipTitle = LocalizedResources.Strings.OffLine,
                        ToolTipDescription = LocalizedResources.Strings.OfflineToolTip,
                        ToolTipImageSource = new IconGuidance().GetImageSource(),
                        KeyTip = "O"
                    });
                }
            }
            // Explorer
            if (this.Explorer != null)
            {
                // An explorer entry is added only when a top-level Setup node already exists and
                // the filter allows it; nothing is created otherwise.
                if (this.Explorer.FirstOrDefault(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Setup) != null
                    && (uiFilter == null || uiFilter.CanAddToExplorer(this)))
                {
                    var setupItem = this.Explorer.FirstOrDefault(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Setup);
                    if (setupItem != null)
                    {
                        // The explorer item receives the imported service as is, which may be
                        // null.
                        setupItem.Add(new ConfigureGuidanceCalculationsExplorerItem(userGuidanceService));
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        private IEnumerable<IResult> ConfigureGuidanceEx()
        {
            // The dialog is owned by the main window and can be resized, and its height is capped
            // at 80% of the main window's current height, so a window 1000 pixels tall caps the
            // dialog at 800.
            yield return Show.ScreenDialog(new ConfigureGuidanceCalculationsViewModel(this.userGuidanceService, DialogButtons.Ok | DialogButtons.Apply | DialogButtons.Cancel)
            { DialogButtons = DialogButtons.Ok | DialogButtons.Apply | DialogButtons.Cancel },
                settings: new Dictionary<string, object> { { "Owner", Application.Current.MainWindow }, { "ShowInTaskbar", true },
                    { "ResizeMode", ResizeMode.CanResize }, {"SizeToContent", SizeToContent.WidthAndHeight},
                    {"MaxHeight", (Application.Current.MainWindow.ActualHeight * 0.8)}
                });
        }

        private bool CanConfigureGuidance()
        {
            // The command is always enabled; the same holds for the other two commands.
            return true;
        }

        private IEnumerable<IResult> ViewGuidanceTracking()
        {
            var viewModel = new GuidanceTrackingToolViewModel();
            // The tool preselects the first configured calculation, or null when the service holds
            // none.
            viewModel.SelectedGuidanceCalculation = userGuidanceService.Items.FirstOrDefault();
            yield return Show.Tool(viewModel);
        }

        private bool CanViewGuidanceTracking()
        {
            return true;
        }

        private IEnumerable<IResult> ViewOfflineDisplay()
        {
            var viewModel = new OfflineDisplayToolViewModel();
            // As with the tracking tool, the first calculation is preselected, or null when the
            // list is empty.
            viewModel.SelectedGuidanceCalculation = userGuidanceService.Items.FirstOrDefault();
            yield return Show.Tool(viewModel);
        }

        private bool CanViewOfflineDisplay()
        {
            return true;
        }

        private void OnUserGuidanceServiceConfigChanged(object sender, EventArgs e)
        {
            // With no path given, SaveUserConfig writes the whole configuration to the user
            // working file after every change, addition or removal.
            SaveUserConfig();
        }

        #endregion

    }
}
