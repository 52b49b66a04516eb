/*
 * Adds a Quick Fix area to the data archive: it connects an on-demand database service and the
 * shared QuickFixManager to the module's connection provider, then adds an explorer tree and a
 * ribbon button that open quick-fix screens. OnLoadAsync handles storage, OnLoadWorkspace adds the
 * UI, and OnUnload unloads the manager and removes what the other two added. Removal uses the
 * explorer item and button stored in fields when they were added, so each field stays null when
 * its item was never added. The DTO classes hold raw stored fix values and turn them into
 * Geographic2D and Length types.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.VideoCommon;
using ElleVo.Configuration;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.DataArchive.QuickFix.ViewModels;
using ElleVo.DataArchive.QuickFix.Views;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DataArchiveLocalizedResources = ElleVo.DataArchive.LocalizedResources;
using CommonLocalizedResources = ElleVo.Framework.LocalizedResources;
using LatitudeUnit = ElleVo.Common.Units.Latitude;
using LongitudeUnit = ElleVo.Common.Units.Longitude;

namespace ElleVo.DataArchive.QuickFix
{
    internal class FixSourceDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
 
    /// <summary>
    /// Latitude and Longitude hold plain degrees; the Geographic2D property builds a new value on
    /// every read, so later edits to these fields show up on the next read.
    /// </summary>
    internal class Geographic2DObsDto
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int CrsCode { get; set; }

        public Geographic2D Geographic2D
        {
            get 
            { 
                // For example, Latitude 51.5 and Longitude -0.1 become degree-based units, and
                // CrsCode is passed through unchanged.
                return new Geographic2D(LatitudeUnit.FromDegrees(Latitude), LongitudeUnit.FromDegrees(Longitude), CrsCode); 
            }
        }
    }

    internal class ElevationObsDto
    {
        public double Elevation { get; set; }
        public int CrsCode { get; set; }

        public Length ElevationLength
        {
            get
            {
                // Elevation is always read as metres; CrsCode plays no part in this conversion.
                return Length.FromMetres(Elevation);
            }
        }
    }

    internal class HeadingObsDto
    {
        public double Heading { get; set; }

    }
    /// <summary>
    /// None of the three observation parts is initialised, so any of them may be null.
    /// </summary>
    internal class FixPositionDto
    {
        public string Name { get; set; }
        public Geographic2DObsDto Geographic2D { get; set; }
        public ElevationObsDto Elevation { get; set; }
        public HeadingObsDto HeadingObs { get; set; }
    }

    internal class FixDataDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Attributes { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime LastModifiedUtc { get; set; }
        public bool Archived { get; set; }
        /// <summary>
        /// Positions is not initialised and stays null until assigned.
        /// </summary>
        public List<FixPositionDto> Positions { get; set; }
    }

    /// <summary>
    /// Exported under the concrete type, so importers must ask for QuickFixDatabaseModule itself.
    /// </summary>
    [Export(typeof(QuickFixDatabaseModule))]
    public class QuickFixDatabaseModule : DatabaseModule
    {
        #region Fields

        /// <summary>
        /// Root of the explorer subtree; OnUnload removes exactly this instance and then clears it.
        /// </summary>
        private ExplorerItem quickFixExplorerItem;

        [Import]
        private QuickFixManager quickFixManager;

        [Import]
        private IDatabaseServiceFactory databaseServiceFactory;

        [Import]
        private IDataQueryService dataQueryService;

  
        private IOnDemandDatabaseService databaseService;
        private IEnumerable<IFrameSourceProvider> frameSourceProviders;

        /// <summary>
        /// Set inside the dispatcher callback in AddToRibbon; it stays null when there is no
        /// ribbon, and RemoveFromRibbon then does nothing.
        /// </summary>
        private ButtonData quickFixesRibbonButton;

        #endregion

        #region Properties

        /// <summary>
        /// Archive names All: this module loads in real time and in replay.
        /// </summary>
        public override LoadModes SupportedModes
        {
            get { return LoadModes.Archive; }
        }

        public override Guid Id
        {
            // The value is fixed, so the module's identity stays the same across runs even though
            // a new Guid is built on each read.
            get { return new Guid("286D1F5B-E724-4841-B342-1D72232B53EB"); }
        }

        public override string Name
        {
            get { return "Quick Fix"; }
        }

        public override string Description
        {
            get { return "Quick Fix Database Module"; }
        }

        #endregion
   
        #region DatabaseModule
        /// <summary>
        /// Called as part of the module loading process.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Resolves every registered provider once at load time, so providers registered later
            // are not included.
            frameSourceProviders =  IoC.GetAll<IFrameSourceProvider>();

            databaseService = databaseServiceFactory.CreateOnDemandDatabaseService("QuickFix");
            // This await finishes before quickFixManager.Load runs, so the service is connected
            // first and the manager second, both using the same ConnectionProvider.
            await databaseService.SetConnectionProviderAsync(ConnectionProvider);

            quickFixManager.Load(ConnectionProvider);
        }

        /// <summary>
        /// Called to initialize the components for this plugin w/ the shell.
        /// </summary>
        protected override void OnLoadWorkspace()
        {
            // The lambdas delay view model creation until the item asks for it, and each call
            // builds a new view model that shares the one quickFixManager.
            quickFixExplorerItem = new ExplorerItem("Quick Fixes", () => new ManageQuickFixesViewModel(quickFixManager, DialogButtons.Close),null)
                { 
                    new ExplorerItem("Fixes", () => new FixSourcesViewModel(quickFixManager), null),
                    new ExplorerItem("Raw Query", () => new QuickFixQueryViewModel(quickFixManager, dataQueryService, DialogButtons.Close),null)
                };

            DatabaseExplorerItem.Add(quickFixExplorerItem);

            AddToRibbon();
        }

        /// <summary>
        /// Called when the plugin needs to cleanup its view models
        /// so the garbage collector can do its job.
        /// </summary>
        protected override void OnUnload()
        {
            quickFixManager.Unload();
            
            // Skips removal when OnLoadWorkspace never ran; clearing the field makes a repeated
            // OnUnload skip it too.
            if (quickFixExplorerItem != null)
            {
                DatabaseExplorerItem.Remove(quickFixExplorerItem);
                quickFixExplorerItem = null;
            }

            RemoveFromRibbon();
        }
        #endregion

        #region Private Methods

        private void AddToRibbon()
        {
            if (IShell.Ribbon != null)
            {
                // Ribbon controls belong to the UI thread, so the change is queued there and this
                // method returns without waiting for it.
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    var imageSource = new IconTack().GetImageSource();
                    // RemoveFromRibbon repeats the same lookup so that both methods reach the same
                    // group.
                    var ribbonGroup = IShell.Ribbon.FindOrCreateGroup(CommonLocalizedResources.Strings.Data, CommonLocalizedResources.Strings.PositionFixesGroup, 0);
                    quickFixesRibbonButton = new ButtonData()
                    {
                        Label = DataArchiveLocalizedResources.Strings.QuickFixes,
                        Command = new DelegateResultCommand(ConfigureQuickFixes, CanConfigureQuickFixes),
                        SmallImageSource = imageSource,
                        ToolTipTitle = DataArchiveLocalizedResources.Strings.SetupQuickFixesToolTipTitle,
                        ToolTipDescription = DataArchiveLocalizedResources.Strings.SetupQuickFixesToolTip,
                        ToolTipImageSource = imageSource,
                        KeyTip = "Q",
                        Id = "setupQuickFixesBtn"
                    };

                    ribbonGroup.ControlDataCollection.Add(quickFixesRibbonButton);
                });
            }
        }

        private void RemoveFromRibbon()
        {
            if (IShell.Ribbon != null && quickFixesRibbonButton != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    // If the group no longer exists, this creates an empty one, and the Remove
                    // below then finds nothing to remove.
                    var ribbonGroup = IShell.Ribbon.FindOrCreateGroup(CommonLocalizedResources.Strings.Data, CommonLocalizedResources.Strings.PositionFixesGroup, 0);
                    ribbonGroup.ControlDataCollection.Remove(quickFixesRibbonButton);
                });
            }
        }

        /// <summary>
        /// A coroutine that yields a single dialog result, owned by the main window, kept off the
        /// taskbar, resizable and sized to its content; unlike the explorer entry, it passes no
        /// DialogButtons argument.
        /// </summary>
        private IEnumerable<IResult> ConfigureQuickFixes()
        {
            yield return Show.ScreenDialog<ManageQuickFixesViewModel>(new ManageQuickFixesViewModel(quickFixManager), null, new Dictionary<string, object>
            {
                {"Owner", Application.Current.MainWindow},
                {"ShowInTaskbar", false},
                {"ResizeMode", ResizeMode.CanResize},
                {"SizeToContent", SizeToContent.WidthAndHeight}
            });
        }


        
        private bool CanConfigureQuickFixes()
        {
            // Always true, so the ribbon button is always enabled.
            return true;
        }


        #endregion

    }
}
