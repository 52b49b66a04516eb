/*
 * Adds watch-region and exclusion-zone configuration to the host application as a MEF-exported
 * module. The services arrive through the importing constructor. OnLoaded loads the watch-group
 * and exclusion-zone services and builds a map collection view model over each, and Unload undoes
 * those steps. Initialize places two ribbon buttons and two explorer items under Setup, each
 * subject to an optional UI filter. The buttons run Caliburn coroutines that open configuration
 * windows, and only supervisors may run them.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using LocalizedResources = ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Services;
using ElleVo.Guidance.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Modules.Explorer.Models;
using ElleVo.WatchRegions.Models;
using ElleVo.WatchRegions.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.WatchRegions
{
    [Export(typeof(IModule)),
     ModuleMetadata(50)]
    public class WatchRegionsModule : ModuleBase
    {
        private readonly IWatchGroupService watchGroupService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IExclusionZoneService exclusionZoneService;
        /// <summary>
        /// Declared as IGuidanceServiceEx but filled from the imported UserGuidanceService; that
        /// one instance is handed to the explorer items and both configuration view models.
        /// </summary>
        private readonly IGuidanceServiceEx guidanceService;

        /// <summary>
        /// Both map view models are null until OnLoaded runs, and null again once Unload has
        /// disposed them.
        /// </summary>
        private WatchGroupsMapCollectionViewModel mapCollectionViewModel;
        private ExclusionZonesMapCollectionViewModel exclusionZoneMapCollectionViewModel;

        /// <summary>
        /// MEF calls this private constructor to inject the services; the guidance service is
        /// imported by its concrete type UserGuidanceService, not by an interface.
        /// </summary>
        [ImportingConstructor]
        private WatchRegionsModule(IWatchGroupService watchGroupService,
                                   IExclusionZoneService exclusionZoneService,
                                   IGuidanceObjectService guidanceObjectService,
                                   UserGuidanceService guidanceServiceEx)
        {
            this.watchGroupService = watchGroupService;
            this.guidanceObjectService = guidanceObjectService;
            this.exclusionZoneService = exclusionZoneService;
            guidanceService = guidanceServiceEx;
        }


        public override void Load()
        {
        }

        /// <summary>
        /// Each service is loaded before its map collection view model is constructed over it.
        /// </summary>
        public override void OnLoaded()
        {
            watchGroupService.Load();
            exclusionZoneService.Load();
            mapCollectionViewModel = new WatchGroupsMapCollectionViewModel(watchGroupService);
            exclusionZoneMapCollectionViewModel = new ExclusionZonesMapCollectionViewModel(exclusionZoneService);
        }

        /// <summary>
        /// Reverses OnLoaded: view models are disposed before their services are unloaded, and the
        /// null-conditional Dispose lets this run even when OnLoaded never created them.
        /// </summary>
        public override void Unload()
        {
            mapCollectionViewModel?.Dispose();
            mapCollectionViewModel = null;

            exclusionZoneMapCollectionViewModel?.Dispose();
            exclusionZoneMapCollectionViewModel = null;

            watchGroupService.Unload();
            exclusionZoneService.Unload();
        }

        public override void OnUnloaded()
        {
        }

        public override void Initialize()
        {
            // The filter is optional; when it is null, the ribbon and explorer items are added
            // without any filter check.
            var uiFilter = IoC.Get<IUiFilter>();

            // create menu item
            if (Menu != null && uiFilter != null)
            {
                uiFilter.CanAddToMenu(this);
            }

            //create ribbon items
            if (Ribbon != null)
            {
                if (uiFilter == null || uiFilter.CanAddToRibbon(this))
                {
                    // One 16-unit black bullseye image serves both buttons as small image and
                    // tooltip image.
                    var menuImage = ImageAwesome.CreateImageSource(
                        FontAwesomeIcon.bullseye, Brushes.Black, 16d);

                    // Both buttons go into the group returned for the Setup tab and the configure
                    // group name, at position 0.
                    var configGroup = Ribbon.FindOrCreateGroup(
                        LocalizedResources.Strings.Setup,
                        LocalizedResources.Strings.ConfigureGroup, 0);
                    
                    configGroup.ControlDataCollection.Add(new ButtonData
                    {
                        Label = "Watch Regions",
                        Command = new DelegateResultCommand(ConfigureWatchRegions, CanConfigureWatchRegions),
                        SmallImageSource = menuImage,
                        ToolTipTitle = "Watch Region",
                        ToolTipDescription = "Configure watch regions",
                        ToolTipImageSource = menuImage,
                        KeyTip = "W"
                    });

                    configGroup.ControlDataCollection.Add(new ButtonData
                    {
                        Label = "Exclusion Zones",
                        Command = new DelegateResultCommand(ConfigureExclusionZones, CanConfigureExclusionZones),
                        SmallImageSource = menuImage,
                        ToolTipTitle = "Exclusion Zones",
                        ToolTipDescription = "Configure exclusion zones",
                        ToolTipImageSource = menuImage,
                        KeyTip = "Z"
                    });

                    // The View/Windows group is requested here, but this module adds nothing to
                    // it.
                    Ribbon.FindOrCreateGroup(
                        LocalizedResources.Strings.View,
                        LocalizedResources.Strings.Windows, 0);
                }
            }

            // create explorer item
            if (Explorer != null)
            {
                // Explorer items are added only when a top-level node whose DisplayName equals the
                // localized Setup string exists.
                var topModel = Explorer.FirstOrDefault(x => x.DisplayName == LocalizedResources.Strings.Setup);

                if (topModel != null)
                {
                    if (uiFilter == null || uiFilter.CanAddToExplorer(this))
                    {
                        var model = Explorer.FirstOrDefault(x => x.DisplayName == LocalizedResources.Strings.Setup);

                        if (model != null)
                        {
                            // Each explorer item gets its own region service plus the shared
                            // guidance object service and guidance service.
                            model.Add(new WatchGroupServiceExplorerItem(watchGroupService, guidanceObjectService, guidanceService));
                            model.Add(new ExclusionZoneServiceExplorerItem(exclusionZoneService, guidanceObjectService, guidanceService));
                        }
                    }
                }
            }
        }

        #region watch regions


        /// <summary>
        /// Caliburn coroutine that yields a single Show.Screen result. A fresh view model is built
        /// on every run, so no edits from an earlier dialog carry over. The window is 800 by 525,
        /// resizable, owned by the main window and hidden from the taskbar.
        /// </summary>
        private IEnumerable<IResult> ConfigureWatchRegions()
        {
            var vm = new WatchGroupsConfigViewModel(watchGroupService, guidanceObjectService, guidanceService);
            // The Ok, Cancel and Apply flags combine into one DialogButtons value, so the dialog
            // offers all three.
            vm.DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply;
            yield return Show.Screen(vm,
                                     settings: new Dictionary<string, object>
                                               {
                                                   {"Owner", Application.Current.MainWindow},
                                                   {"SizeToContent", SizeToContent.Manual},
                                                   {
                                                       "Width", 800
                                                   },
                                                   {
                                                       "Height", 525
                                                   },
                                                   {
                                                       "ShowInTaskbar", false
                                                   },
                                                   {
                                                       "ResizeMode", ResizeMode.CanResize
                                                   }
                                               });
        }

        /// <summary>
        /// Used as the can-execute check of the Watch Regions ribbon command, so only supervisors
        /// can open the configuration.
        /// </summary>
        private bool CanConfigureWatchRegions()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Yields no results, so running it shows nothing.
        /// </summary>
        private IEnumerable<IResult> ViewWatchRegions()
        {
            yield break;
        }

        private bool CanViewWatchRegions()
        {
            return true;
        }

        #endregion

        #region exclusion zones

        /// <summary>
        /// Works like ConfigureWatchRegions, but with the exclusion zone service and view model;
        /// the window settings are identical.
        /// </summary>
        private IEnumerable<IResult> ConfigureExclusionZones()
        {
            var vm = new ExclusionZonesConfigViewModel(exclusionZoneService, guidanceObjectService, guidanceService);
            vm.DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply;
            yield return Show.Screen(vm,
                                     settings: new Dictionary<string, object>
                                               {
                                                   {"Owner", Application.Current.MainWindow},
                                                   {"SizeToContent", SizeToContent.Manual},
                                                   {
                                                       "Width", 800
                                                   },
                                                   {
                                                       "Height", 525
                                                   },
                                                   {
                                                       "ShowInTaskbar", false
                                                   },
                                                   {
                                                       "ResizeMode", ResizeMode.CanResize
                                                   }
                                               });
        }

        /// <summary>
        /// Can-execute check for the Exclusion Zones button, using the same supervisor test as the
        /// watch regions button.
        /// </summary>
        private bool CanConfigureExclusionZones()
        {
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Yields no results, so running it shows nothing.
        /// </summary>
        private IEnumerable<IResult> ViewExclusionZones()
        {
            yield break;
        }

        private bool CanViewExclusionZones()
        {
            return true;
        }

        #endregion
    }
}
