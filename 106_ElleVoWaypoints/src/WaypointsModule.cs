/*
 * Connects the waypoint service to the application shell. Load reads the waypoint file and builds
 * four view models over the service: a 2D map, guidance targets, and two 3D collections.
 * OnUnloaded disposes those four, so it relies on Load having run. Initialize adds a setup menu
 * item, a Home ribbon button and an explorer entry. The menu item and the ribbon button share one
 * configuration dialog, while the explorer entry builds a new view model each time it opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Waypoints.LocalizedResources;
using ElleVo.Waypoints.ViewModels;

namespace ElleVo.Waypoints
{
    [Export(typeof(IModule))]
    [ModuleMetadata(150)]
    public class WaypointsModule : ModuleBase
    {
        /// <summary>
        /// Imported under the interface contract into a field of the concrete type, which works
        /// because that type is the exported service.
        /// </summary>
        [Import(typeof(IWaypointService))] private WaypointService waypointService;
        private WaypointsMapCollectionViewModel mapCollectionViewModel;
        private WaypointGuidanceTargets guidanceViewModel;
        private WaypointsMap3DCollectionViewModel map3DCollectionViewModel;
        private WaypointsMap3DxCollectionViewModel map3DxCollectionViewModel;
        /// <summary>
        /// Cached while the dialog is open and cleared by its OnShutDown, so the next open gets a
        /// new view model.
        /// </summary>
        private WaypointsViewModel waypointsViewModelDialog;

        public IWaypointService WaypointService => waypointService;

        public override void Load()
        {
            waypointService.Load();
            mapCollectionViewModel = new WaypointsMapCollectionViewModel(waypointService);
            guidanceViewModel = new WaypointGuidanceTargets(waypointService);
            map3DCollectionViewModel = new WaypointsMap3DCollectionViewModel(waypointService);
            map3DxCollectionViewModel = new WaypointsMap3DxCollectionViewModel(waypointService);
        }

        /// <summary>
        /// Only the waypoints are released here. The view models are disposed later, in OnUnloaded.
        /// </summary>
        public override void Unload()
        {
            waypointService.Unload();
        }

        public override void OnUnloaded()
        {
            mapCollectionViewModel.Dispose();
            guidanceViewModel.Dispose();
            map3DCollectionViewModel.Dispose();
            map3DxCollectionViewModel.Dispose();
        }

        public MenuItemBase MenuItem =>
            new MenuItem(Strings.Waypoints, ConfigureWaypoints)
                .WithUISymbol("⚑", "Segoe UI Symbol");

        public TreeViewItemBase ExplorerItem =>
            new ExplorerItem(Strings.Waypoints, () => new WaypointsViewModel(waypointService) { DialogButtons = DialogButtons.Ok }).WithUISymbol("⚑", "Segoe UI Symbol");

        public IEnumerable<ControlData> RibbonItems
        {
            get
            {
                BitmapImage image =
                    new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/PinBlue.png"));

                return new List<ControlData>
                {
                    new ButtonData
                    {
                        Label = Strings.Waypoints,
                        Command = new DelegateResultCommand(ConfigureWaypoints, CanConfigureWaypoints),
                        SmallImageSource = image,
                        ToolTipTitle = "Waypoint Configuration",
                        ToolTipDescription = "Configure working waypoints file.",
                        ToolTipImageSource = image,
                        KeyTip = "W",
                        Id = "configWaypointsBtn"
                    }
                };
            }
        }

        public override void Initialize()
        {
            if (Menu != null)
            {
                // First throws if no menu has the setup header, so the menu must already hold it.
                Menu.First(x => x.Header == ElleVo.Framework.LocalizedResources.Strings.SetupMenu).Add(MenuItem);
            }

            if (Ribbon != null)
            {
                // Reuses the Files group on the Home tab if one exists, otherwise creates it.
                var groupData = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Home,
                    ElleVo.Framework.LocalizedResources.Strings.FilesGroup);
                foreach (ControlData item in RibbonItems)
                {
                    groupData.ControlDataCollection.Add(item);
                }
            }

            if (Explorer != null)
            {
                // First throws if no explorer node is named Data.
                Explorer.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Data).Add(ExplorerItem);
            }
        }

        /// <summary>
        /// An iterator, so none of the body runs until the command enumerates the result.
        /// </summary>
        private IEnumerable<IResult> ConfigureWaypoints()
        {
            if (waypointsViewModelDialog == null)
            {
                waypointsViewModelDialog = new WaypointsViewModel(waypointService) { DialogButtons = DialogButtons.OkCancelApply };
            }

            WaypointsViewModel viewModel = waypointsViewModelDialog;

            var parameters = new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "Owner", Application.Current.MainWindow },
                { "ResizeMode", ResizeMode.CanResize },
                { "SizeToContent", SizeToContent.Width },
                { "Height", Application.Current?.MainWindow?.ActualHeight * 0.6},
            };

            var dialog = new ShowSingleInstanceScreenResult<WaypointsViewModel>(viewModel, null, parameters)
                { OnShutDown = (o) => { waypointsViewModelDialog = null; } };
            yield return dialog;
        }

        /// <summary>
        /// The command is always enabled.
        /// </summary>
        private bool CanConfigureWaypoints()
        {
            return true;
        }
    }
}
