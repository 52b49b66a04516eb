/*
 * Registers a DVL calibration database module with MEF. On load it builds an archive database
 * service from the imported factory, gives it the host's connection provider and initializes it.
 * On workspace load it wraps that service and provider in an explorer item added to the database
 * explorer, and unload takes the item out again. OnLoadAsync has to finish before OnLoadWorkspace,
 * because the item is built from the databaseService and provider fields that OnLoadAsync sets.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Configuration.License;
using Caliburn.Micro;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration
{
    [Export(typeof(DvlCalibrationDatabaseModule))]
    public class DvlCalibrationDatabaseModule : DatabaseModule
    {
        private DvlCalibrationExplorerItem dvlCalibrationExplorerItem;
        private IArchiveDatabaseService databaseService;
        [Import]
        private IDatabaseServiceFactory databaseServiceFactory;
        private IConnectionProvider provider;

        /// <summary>
        /// Simulation names Realtime: the module loads in real time and in replay.
        /// </summary>
        public override LoadModes SupportedModes => LoadModes.Replay | LoadModes.Simulation;

        public override Guid Id => new Guid("B941D3C1-9399-42FB-AD61-5C77DD5D7340");

        public override string Name => "DVL Calibration";

        public override string Description => "DVL Calibration Database Module";

        protected override async Task OnLoadAsync()
        {
            // The service is keyed by this name, the Replay flag and this module's Id, and the
            // provider is connected before InitializeAsync runs.
            databaseService = databaseServiceFactory.CreateArchiveDatabaseService("DvlCalibration", Replay, Id);
            provider = ConnectionProvider;

            await databaseService.SetConnectionProviderAsync(provider);
            await databaseService.InitializeAsync();
        }

        protected override void OnLoadWorkspace()
        {
            IAppConfiguration appConfiguration = IoC.Get<IAppConfiguration>();
            dvlCalibrationExplorerItem = new DvlCalibrationExplorerItem(databaseService, provider, appConfiguration.AppFeatures);
            dvlCalibrationExplorerItem.Priority = 400;
            DatabaseExplorerItem.Add(dvlCalibrationExplorerItem);
        }

        protected override void OnUnload()
        {
            // The guard lets unload run when the workspace never loaded, and clearing the field
            // turns a repeated unload into a no-op.
            if (dvlCalibrationExplorerItem is null)
            {
                return;
            }
            DatabaseExplorerItem.Remove(dvlCalibrationExplorerItem);
            dvlCalibrationExplorerItem = null;
        }
    }
}
