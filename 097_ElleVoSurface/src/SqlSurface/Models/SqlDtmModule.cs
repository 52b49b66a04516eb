namespace ElleVo.Surface.SqlSurface.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Caliburn.Micro;
    using ElleVo.DatabaseConnection;
    using ElleVo.DatabaseConnection.Models;
    using ElleVo.Framework;
    using ElleVo.Framework.Results;
    using ElleVo.Modules.Explorer.Models;
    using ElleVo.Modules.Menu.Models;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.ViewModels;
    using ElleVo.Common;


    /// <summary>
    /// Database module that loads every stored DTM through SqlDtmService. It adds the DTM explorer
    /// node, an administrator menu entry, and the 3D and contour views.
    /// </summary>
    public class SqlDtmModule : DatabaseModule
    {
        /// <summary>The DB provider for querying DTMs.</summary>
        private SqlDtmService sqlDtmService;

        /// <summary>Explorer item node.</summary>
        private ExplorerItem dtmExplorerItem;

        /// <summary>Menu item node.</summary>
        private MenuItem dtmMenuItem;

        /// <summary>Database connection.</summary>
        private DtmContextFactory dtmContextFactory;

        /// <summary>Multi-3D viewer for DTMs.</summary>
        private SqlGeometryDtmsMap3DCollectionViewModel dtmMap3DViewModel;

        /// <summary>Multi-3DMap viewer for contours.</summary>
        private ContourMapCollectionViewModel contourMapViewModel;


        /// <summary>Initializes a new instance of the SqlDtmModule class.</summary>
        [ImportingConstructor]
        private SqlDtmModule(DtmContextFactory dtmContextFactory, SqlDtmService sqlDtmService)
        {
            this.dtmContextFactory = dtmContextFactory;
            this.sqlDtmService = sqlDtmService;
        }


        /// <summary>Gets the GUID to identify the module.</summary>
        public override Guid Id
        {
            get
            {
                // A constant GUID, so the module reports the same Id on every run.
                return new Guid("FD181C86-B926-438B-9CDE-1D7F369BC938");
            }
        }


        /// <summary>Gets the short name of the module.</summary>
        public override string Name
        {
            get
            {
                return "DTM";
            }
        }


        /// <summary>Gets a description of the module's input and output to the application.</summary>
        public override string Description
        {
            get
            {
                return "DTM Database Module";
            }
        }


        /// <summary>Indicates whether the module can use a custom provider.</summary>
        public override bool CanUseCustomProvider
        {
            get
            {
                return true;
            }
        }


        /// <summary>Gets the connection provider.</summary>
        /// <remarks>This overload handles the various cases where the file doesn't exist locally.</remarks>
        public override IConnectionProvider ConnectionProvider
        {
            get
            {
                // Use the connection provider.
                if (!this.UseCustomFileLocation)
                {
                    return base.ConnectionProvider;
                }

                // We need to update the connection if the file doesn't exist locally.
                return new ConnectionProvider(this.DatabaseConnection.ConnectionProperties, this.UseCustomFileLocation, this.CustomFileLocation);
            }
        }


        /// <summary>Gets the load-modes that this module supports.</summary>
        public override LoadModes SupportedModes
        {
            get
            {
                return LoadModes.Database;
            }
        }


        /// <summary>Execute the work for a module load.</summary>
        protected override async Task OnLoadAsync()
        {
            // The factory must point at the current connection and project before the service
            // loads, because LoadAsync reads the DTMs through it.
            this.dtmContextFactory.Update(this.ConnectionProvider, Config.ProjectName);
            await this.sqlDtmService.LoadAsync(this.dtmContextFactory);
        }

        /// <summary>Load the UI.</summary>
        protected override void OnLoadWorkspace()
        {
            this.LoadUI();
        }


        /// <summary>Unload the module.</summary>
        protected override void OnUnload()
        {
            // The service is unloaded before the views that were built on it are disposed.
            this.sqlDtmService.Unload();
            this.UnloadUI();
        }


        /// <summary>Load the UI.</summary>
        private void LoadUI()
        {
            // The explorer view is created on demand with only a Close button. The menu dialog
            // below uses OK/Cancel instead.
            this.dtmExplorerItem = new ExplorerItem("DTM", () => new SqlDtmsViewModel(this.sqlDtmService, DialogButtons.Close))
                                        { Priority = 20 };
            this.DatabaseExplorerItem.Add(this.dtmExplorerItem);

            // The menu entry is added only when a database menu exists.
            if (this.DatabaseMenuItem != null)
            {
                this.dtmMenuItem = new MenuItem("DTM", this.ShowDtmConfig, this.CanShowDtmConfig);
                this.DatabaseMenuItem.Add(this.dtmMenuItem);
            }

            this.dtmMap3DViewModel = new SqlGeometryDtmsMap3DCollectionViewModel(this.sqlDtmService);
            this.contourMapViewModel = new ContourMapCollectionViewModel(this.sqlDtmService);
        }


        private IEnumerable<IResult> ShowDtmConfig()
        {
            // Returned as a Caliburn.Micro result, so the dialog is shown when the coroutine runs.
            yield return Show.Dialog<SqlDtmsViewModel>(new SqlDtmsViewModel(this.sqlDtmService, DialogButtons.OkCancel));
        }


        /// <summary>Determines whether dtm config can be shown.</summary>
        /// <returns>true if it succeeds, false if it fails.</returns>
        private bool CanShowDtmConfig()
        {
            // The menu entry is enabled only for administrators.
            return Security.IsAdministrator;
        }


        /// <summary>Unload the UI.</summary>
        private void UnloadUI()
        {
            if (this.dtmMap3DViewModel != null)
            {
                this.dtmMap3DViewModel.Dispose();
            }

            if (this.contourMapViewModel != null)
            {
                this.contourMapViewModel.Dispose();
            }

            if (this.dtmExplorerItem != null)
            {
                this.DatabaseExplorerItem.Remove(this.dtmExplorerItem);
                // The reference is cleared so that a second unload does not try to remove the item
                // again.
                this.dtmExplorerItem = null;
            }
        }
    }
}
