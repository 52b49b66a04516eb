/*
 * Plugs the backgrounds feature into the host as a MEF-exported module with priority 150. The host
 * drives the lifecycle: Load starts the imported background service and then builds the collection
 * view model on top of it, while OnLoaded and Unload pass the call on to the service. OnUnloaded
 * disposes the view model before the service's own OnUnloaded. Initialize adds the same
 * configure-backgrounds action to the ribbon, the menu and the explorer, each only when it exists.
 * The ribbon and menu entries call ConfigureBackgrounds, which opens the configuration dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Backgrounds.Models;
using ElleVo.Backgrounds.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using LocalizedResources = ElleVo.Backgrounds.LocalizedResources;
using ViewLocalizedResources = ElleVo.Framework.LocalizedResources;

namespace ElleVo.Backgrounds
{
    [Export(typeof(IModule))]
    [ModuleMetadata(Priority = 150)]
    public class BackgroundsModule : ModuleBase
    {
        #region Fields

        #region MEF Imports

        /// <summary>
        /// Filled by MEF composition; every method here uses it without a null check, so it must be
        /// set before Load is called.
        /// </summary>
        [Import]
        private IMapBackgroundService mapBackgroundService = null;

        #endregion

        /// <summary>
        /// Created in Load and disposed in OnUnloaded, so OnUnloaded relies on Load having run
        /// first.
        /// </summary>
        private BackgroundMapCollectionViewModel mapCollectionViewModel;

        #endregion

        #region Constructors
        private BackgroundsModule() : base()
        {

        }
        #endregion

        #region Methods

        #region Loading and Unloading

        public override void Load()
        {
            base.Load();

            // Load MEF services
            mapBackgroundService.Load();

            // Built only after the service has loaded, because its constructor passes the service
            // to a layer view model for each map that is already open.
            mapCollectionViewModel =
                new BackgroundMapCollectionViewModel(mapBackgroundService);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            mapBackgroundService.OnLoaded();
        }

        public override void Unload()
        {
            base.Unload();

            mapBackgroundService.Unload();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // The view model is disposed before the service's OnUnloaded, the reverse of the order
            // in which Load set them up.
            mapCollectionViewModel.Dispose();

            // Unload MEF services
            mapBackgroundService.OnUnloaded();
        }

        #endregion

        #region Initialization

        public override void Initialize()
        {
            base.Initialize();

            #region Ribbon

            // Ribbon, Menu and Explorer may each be null, so each block adds its entry only when
            // that part of the host exists.
            if (Ribbon != null)
            {
                var controlCollection =
                    Ribbon.FindOrCreateGroup(ViewLocalizedResources.Strings.Setup, 
                        ViewLocalizedResources.Strings.ConfigureGroup, 
                        0).ControlDataCollection;

                // Uses the same command and can-execute pair as the menu entry, wrapped in a
                // DelegateResultCommand, with B as its ribbon key tip.
                controlCollection.Add(new ButtonData
                {
                    Label = LocalizedResources.Strings.Backgrounds,
                    Command = new DelegateResultCommand(
                        ConfigureBackgrounds,
                        CanConfigureBackgrounds),
                    SmallImageSource = new IconMap().GetImageSource(),
                    ToolTipTitle = LocalizedResources.Strings.BackgroundsToolTip,
                    ToolTipDescription = LocalizedResources.Strings.BackgroundsToolTip,
                    ToolTipImageSource = new IconMap().GetImageSource(),
                    KeyTip = "B"
                });
            }

            #endregion

            #region Menu

            if (Menu != null)
            {
                // First throws if no menu has the setup header, whereas the explorer block below
                // simply adds nothing when its setup node is missing.
                Menu.First(s => s.Header == ViewLocalizedResources.Strings.SetupMenu).Add(
                    new MenuItem("Backgrounds", ConfigureBackgrounds, CanConfigureBackgrounds));
            }

            #endregion

            #region Explorer

            if (Explorer != null)
            {
                if (Explorer.FirstOrDefault(x => x.DisplayName == ViewLocalizedResources.Strings.Setup) != null)
                {
                    var setupExplorerItem = Explorer.FirstOrDefault(
                        x => x.DisplayName == ViewLocalizedResources.Strings.Setup);
                    if (setupExplorerItem != null)
                        setupExplorerItem.Add(new ConfigureBackgroundsExplorerItem(mapBackgroundService));
                }
            }
            #endregion
        }

        #endregion

        #region Explorer Menus

        /// <summary>
        /// An iterator of IResult that yields a single Show.Screen result. It opens a new configure
        /// view model with OK and Cancel buttons and passes a settings dictionary that keeps the
        /// dialog out of the taskbar.
        /// </summary>
        private IEnumerable<IResult> ConfigureBackgrounds()
        {
            yield return Show.Screen(
                new ConfigureBackgroundsViewModel(
                    mapBackgroundService, DialogButtons.Ok | DialogButtons.Cancel),
                null,
                new Dictionary<string, object> { { "ShowInTaskbar", false } });
        }

        /// <summary>
        /// Always enabled; the ribbon button and the menu item share this predicate.
        /// </summary>
        private bool CanConfigureBackgrounds()
        {
            return true;
        }

        #endregion

        #endregion
    }
}
