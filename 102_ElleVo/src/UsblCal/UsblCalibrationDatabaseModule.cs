using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using ElleVo.Configuration.License;
using Caliburn.Micro;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RemoteControl;
using ElleVo.RemoteControl.Grpc.Services;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.ViewModels;
using ElleVo.Waypoints;


namespace ElleVo.UsblCal
{
    /// <summary>
    /// Database Module for Usbl Calibrations
    /// </summary>
    [Export(typeof(UsblCalibrationDatabaseModule))]
   public class UsblCalibrationDatabaseModule : DatabaseModule
    {
        #region Data

        /// <summary>
        /// Set in OnLoadAsync; null until the module is loaded.
        /// </summary>
        private IOnDemandDatabaseService databaseService;
        private UsblCalibrationsExplorerItem usblCalsItem;
        private UsblCalibrationsMapCollectionViewModel mapCollectionViewModel;
        private readonly IDatabaseServiceFactory databaseServiceFactory;
       private readonly GrpcServer server;

      #endregion

      #region Construction




      /// <summary>
      /// Initializes a new instance of the <see cref="UsblCalibrationDatabaseModule" /> class.
      /// </summary>
      /// <param name="databaseServicesFactor">The database services factor.</param>
      /// <param name="grpcServer">The gRPC server.</param>
      [ImportingConstructor]
      public UsblCalibrationDatabaseModule(IDatabaseServiceFactory databaseServicesFactor, GrpcServer grpcServer)
      {
         // The gRPC server is shared; this module only registers and unregisters its own service
         // on it.
         databaseServiceFactory = databaseServicesFactor;
         server = grpcServer;
      }
      #endregion

      #region Properties

      public UsblCalibrationService UsblCalService { get; private set; }

      #endregion

        #region Service Interface Implementations

        /// <summary>
        /// Gets the module unique identifier.
        /// </summary>
        /// <value>The module unique identifier.</value>
        public override Guid Id => new Guid("A981E68C-F5AE-4718-A731-246C39125B01");

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name => "USBL Calibration";

        /// <summary>
        /// Gets the short description.
        /// </summary>
        /// <value>The short description.</value>
        public override string Description => "USBL Calibration Database Module";

        /// <summary>
        /// Gets the supported modes.
        /// </summary>
        /// <value>The supported modes.</value>
        public override LoadModes SupportedModes => LoadModes.DatabaseManager | LoadModes.Processing;

        #endregion

        #region Service Interface Implementations

        /// <summary>
        /// Called when [load].
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Create database service for Overview
            databaseService = databaseServiceFactory.CreateOnDemandDatabaseService("UsblCal");
            // Set the connection provider used to create connections
            await databaseService.SetConnectionProviderAsync(ConnectionProvider);
            // Create the main data service
            IAppConfiguration config = IoC.Get<IAppConfiguration>();
            // The calibration service must be loaded before it is exposed over gRPC, so remote
            // clients never see a partially loaded set.
            UsblCalService = new UsblCalibrationService(databaseService, config);
            await UsblCalService.LoadAsync();
            UsblCalService.OnLoaded();

            // The gRPC service wraps the same UsblCalService instance the local explorer and map
            // use.
            var grpcService = RemoteUsblCal.BindService(new RemoteUsblCalServerImpl(UsblCalService));

            // Registration is keyed by the service type so OnUnload can remove it by that same
            // key.
            await server.RegisterServiceAsync(typeof(RemoteUsblCal), grpcService);
        }

      /// <summary>
      /// Called when [load workspace].
      /// </summary>
      protected override void OnLoadWorkspace()
        {
            // Create Database Explorer.
            usblCalsItem = new UsblCalibrationsExplorerItem(UsblCalService) { Priority = 600 };
            // UsblCalService is expected to be set by OnLoadAsync before the workspace loads.
            DatabaseExplorerItem.Add(usblCalsItem);

            // Creates the map collection ViewModel
            mapCollectionViewModel = new UsblCalibrationsMapCollectionViewModel(UsblCalService);
        }

      /// <summary>
      /// Called when [unload].
      /// </summary>
      protected override void OnUnload()
      {
         // The returned task is not awaited, so unregistration may still be running while the
         // service below unloads.
         server.UnRegisterServiceAsync(typeof(RemoteUsblCal));

         // Null-conditional calls allow unloading when loading failed or the workspace never
         // loaded.
         UsblCalService?.Unload();
         mapCollectionViewModel?.Dispose();


         // Remove the explorer item
         if (usblCalsItem != null)
         {
            // Children are cleared before removing the item so the explorer drops their references
            // too.
            usblCalsItem.Children.Clear();
            DatabaseExplorerItem.Remove(usblCalsItem);
            usblCalsItem = null;
         }
      }

      #endregion

   }
}
