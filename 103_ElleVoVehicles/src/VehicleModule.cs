/*
 * Plugs vehicle support into the host application as an exported module. The constructor registers
 * telemetry service factories, Load starts the vehicle service and builds the map view models, and
 * OnLoaded adds a text item. Initialize puts commands on the ribbon, menus and explorer, while
 * Unload and OnUnloaded stop the service and dispose the view models. The one injected vehicle
 * service is shared by every factory, view model, dialog and view that the module creates. A
 * static helper also scans sibling project folders for real-time vehicles and returns them wrapped
 * as remote telemetry vehicles.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.NavViewCore.Visualizations.ViewModels;
using ElleVo.NetworkService.SerialTelemetry.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Vehicles.Models;
using ElleVo.Vehicles.TelemetryServices;
using ElleVo.Vehicles.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// MEF discovers the module through the IModule export, and the value 250 is passed to the
    /// module metadata attribute as it stands.
    /// </summary>
    [Export(typeof(IModule))]
    [ModuleMetadata(250)]
    public class VehicleModule : ModuleBase
    {
        #region Fields

        /// <summary>
        /// Injected once by the constructor and handed to everything the module creates, so all of
        /// them work against the same vehicle state.
        /// </summary>
        private IVehicleService vehicleService;
        private VehiclesMapCollectionViewModel mapCollectionViewModel;
        /// <summary>
        /// Stays null until a text item service is found, which lets OnLoaded add the item at most
        /// once.
        /// </summary>
        VehiclesTextItem vehiclesTextItem;
        VehiclesMap3DCollectionViewModel vehiclesMap3DViewModel;
        VehiclesMap3DxCollectionViewModel vehiclesMap3DxViewModel;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Import/Inject constructor
        /// </summary>
        /// <MEF-param name="vehicleService">Vehicle Service object</MEF-param>
        [ImportingConstructor]
		public VehicleModule(IVehicleService vehicleService) 
        {
            // Set local fields
            this.vehicleService = vehicleService;

            // register telemetry factories
            ITelemetryServiceRegistrar telemetryRegistrar = IoC.Get<ITelemetryServiceRegistrar>();
            // When the registrar lookup yields null, no telemetry factories are registered, but
            // the module still constructs.
            if (telemetryRegistrar != null)
            {
                // Both factories receive the same vehicle service, so master and remote telemetry
                // see one vehicle set.
                telemetryRegistrar.RegisterMasterServiceFactory(new MasterServiceFactory(vehicleService));
                telemetryRegistrar.RegisterRemoteServiceFactory(new RemoteServiceFactory(vehicleService));
            }
		}

        #endregion //Constructors
        
        #region ModuleBase Overrides

        public override void Load()
        {
            // Construct services
            vehicleService.Load();

            // Create view models
            mapCollectionViewModel = new VehiclesMapCollectionViewModel(vehicleService);
            // These view models are created only here, and OnUnloaded disposes them, so OnUnloaded
            // relies on Load having run first.
            vehiclesMap3DViewModel = new VehiclesMap3DCollectionViewModel(vehicleService);
            vehiclesMap3DxViewModel = new VehiclesMap3DxCollectionViewModel(vehicleService);
        }

        public override void OnLoaded()
        {
            vehicleService.OnLoaded();

            // Add text items
            if (vehiclesTextItem == null)
            {
                // If no text item service is available, the field stays null and a later OnLoaded
                // call tries again.
                ITextItemService textItemService = IoC.Get<ITextItemService>();
                if (textItemService != null)
                {
                    vehiclesTextItem = new VehiclesTextItem(vehicleService);
                    textItemService.Add(vehiclesTextItem);
                }
            }
        }

        public override void Unload()
        {
            vehicleService.Unload();
        }

        public override void OnUnloaded()
        {
            // The view models are disposed before the service's own unload hook runs, so they
            // detach while the service still exists.
            mapCollectionViewModel.Dispose();
            vehiclesMap3DViewModel.Dispose();
            vehiclesMap3DxViewModel.Dispose();

            vehicleService.OnUnloaded();
        }

        public override void Initialize()
        {
            // The ribbon, menu and explorer are each checked separately, so the module adds
            // entries to whichever of them the host provides.
            if (Ribbon != null)
            {
                GroupData groupData = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ConfigureGroup);
                // The setup button and the view button each build their own image source from the
                // same vessel icon.
                ImageSource imageSource = new IconVessel().GetImageSource();
                groupData.ControlDataCollection.Add(new ButtonData
                {
                    Label = LocalizedResources.Strings.Vehicles,
                    Command = new DelegateResultCommand(ConfigureVehicles, CanConfigureVehicles),
                    SmallImageSource = imageSource,
                    ToolTipTitle = LocalizedResources.Strings.ConfigureVehiclesToolTipTitle,
                    ToolTipDescription = LocalizedResources.Strings.ConfigureVehiclesToolTipDescription,
                    ToolTipImageSource = imageSource,
                    KeyTip = "V"
                });

                GroupData windowsGroupData = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.View, Framework.LocalizedResources.Strings.WindowsGroup);
                imageSource = new IconVessel().GetImageSource();
                // Both buttons use the key tip "V", but they sit in different groups.
                windowsGroupData.ControlDataCollection.Add(new ButtonData()
                {
                    Label = LocalizedResources.Strings.Vehicles,
                    Command = new DelegateResultCommand(AddVehiclesView, CanAddVehiclesView),
                    SmallImageSource = imageSource,
                    ToolTipTitle = "Add vehicles status view",
                    ToolTipDescription = "Add a vehicles status view to the current workspace",
                    ToolTipImageSource = imageSource,
                    KeyTip = "V"
                });

                var utilitiesGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Home, Framework.LocalizedResources.Strings.UtilitiesGroup);
                // The Utilities/Export path is resolved through EnsureMenuPath, and the outline
                // entry is appended to the menu it returns.
                var exportMenu = utilitiesGroup.EnsureMenuPath(new[] { "Utilities", "Export" });
                var outlineImageSource = ImageAwesome.CreateImageSource(FontAwesomeIcon.FileExcelOutline, Brushes.Black);
                exportMenu.Add(
                    new MenuData("2D Outline")
                    {
                        ToolTipTitle = "Export 2D outline file as Geometry",
                        Command = new AsyncDelegateCommand(ExportOutlineGeometry),
                        SmallImageSource = outlineImageSource
                    });
            }

            if (Menu != null)
            {
                // First throws InvalidOperationException if no menu has the expected header, so
                // this assumes the host has already created the Setup and View menus.
                Menu
                    .First(s => s.Header == Framework.LocalizedResources.Strings.SetupMenu)
                    .Add(new MenuItem("Vehicles", ConfigureVehicles, CanConfigureVehicles));

                Menu
                    .First(s => s.Header == Framework.LocalizedResources.Strings.ViewMenu)
                    .Add(new MenuItem("Vehicles", AddVehiclesView, CanAddVehiclesView));
            }

            if (Explorer != null)
            {
                // First throws here as well when no explorer node is named Setup.
                Explorer
                    .First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup)
                    .Add(new ConfigureVehiclesExplorerItem(vehicleService));
            }
        }

        private async Task ExportOutlineGeometry()
        {
            var ovm = new OutlineExportConfigViewModel();
            // ShowDialog returns a nullable bool, so both cancel (false) and no result (null) skip
            // the export.
            if (DialogHelper.ShowDialog(ovm) == true)
            {
                var config = ovm.Config;
                foreach (var file in ovm.FileNames)
                {
                    try
                    {
                        // Each selected file is exported on its own with the shared config, and an
                        // empty output file name is passed.
                        await OutlineToGeoJson.ExportGeometryFile(
                            inFile: file,
                            outFile: string.Empty,
                            dx: config.Dx,
                            dy: config.Dy,
                            scaleFactorX: config.ScaleFactorX,
                            scaleFactorY: config.ScaleFactorY,
                            maxError: config.MaxError,
                            exportFormat: config.ExportFormat,
                            outputDirectory: config.OutputDirectory);
                    }
                    catch (Exception ex)
                    {
                        // Each failed file gets its own trace line and message box, and the loop
                        // then moves on. If two of five files fail, two boxes appear and the other
                        // three are still exported.
                        Trace.WriteLine(ex.Message);
                        Framework.MessageBox.Show("Error exporting outline to GeoJSON: " + ex.Message, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Hand);
                    }
                }
            }
        }

        #endregion //ModuleBase Overrides

        #region Methods

        private IEnumerable<IResult> ConfigureVehicles()
        {
            var configVehiclesVM = new ConfigureVehiclesViewModel(vehicleService);
            // Apply is included alongside OK and Cancel, so edits can be applied without closing
            // the dialog.
            configVehiclesVM.DialogButtons = DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply;
            // The method yields a single result, which the result command runs. The settings keys
            // name window properties: no taskbar entry, resizable, sized to content, and owned by
            // the main window.
            yield return Show.ScreenDialog<ConfigureVehiclesViewModel>(configVehiclesVM,
                settings: new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.CanResize },
                    { "SizeToContent", SizeToContent.WidthAndHeight },
                    { "Owner", Application.Current.MainWindow }
                });
        }

        private bool CanConfigureVehicles()
        {
            // Always returns true, so the configure command is enabled at all times.
            return true;
        }

        private IEnumerable<IResult> AddVehiclesView()
        {
            // Each invocation opens a new table view on the shared vehicle service.
            yield return Show.Tool(new VehiclesTableViewModel(vehicleService));
        }

        private bool CanAddVehiclesView()
        {
            return true;
        }

        public void Dispose()
        {
            mapCollectionViewModel.Dispose();
            vehiclesMap3DViewModel.Dispose();
        }

        #endregion //Methods

        #region Private Helpers

        internal static IList<RemoteTelemetryVehicle> LoadRemoteVehiclesFromProject(bool isController)
        {
            IList<RemoteTelemetryVehicle> retVal = new List<RemoteTelemetryVehicle>();

            try
            {
                // "Local" is resolved against the current working directory. If enumerating it
                // fails, the outer catch traces the error and an empty list is returned.
                string[] projectFolders = Directory.GetDirectories("Local");

                foreach (string projectFolder in projectFolders)
                {
                    // Exclude the local project since it has already been loaded
                    if (PathHelpers.ArePathsEqual(projectFolder, Config.LocalProjectFolder))
                    {
                        continue;
                    }

                    try
                    {
                        // A folder is used only if it holds Config/Vehicles.xml. Folders without
                        // that file are passed over silently.
                        string vehicleConfigPath = Path.Combine(projectFolder, "Config", "Vehicles.xml");
                        if (File.Exists(vehicleConfigPath))
                        {
                            var remoteVehicleSerivice = VehicleService.CreateFromFile(vehicleConfigPath);
                            // Only vehicles of type RealTimeVehicle are wrapped, and each wrapper
                            // receives its source service's file sync service plus the controller
                            // flag. For example, a folder whose config holds two real-time
                            // vehicles and one other vehicle adds two entries.
                            foreach (var rtVehicle in remoteVehicleSerivice.Vehicles.OfType<RealTimeVehicle>())
                            {
                                var remoteVehicle = RemoteTelemetryVehicle.CreateForRemoteRealTimeVehicle(
                                    rtVehicle, 
                                    remoteVehicleSerivice.FileSyncService, 
                                    isController);
                                retVal.Add(remoteVehicle);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one folder only ends that folder's scan. Vehicles it
                        // already added stay in the list, and the remaining folders are still
                        // read.
                        Trace.WriteLine(ex.Message);
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return retVal;
        }

        #endregion
    }
}
