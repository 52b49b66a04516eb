/*
 * Client-side entry point for USBL calibrations hosted on a server over gRPC. It lists active and
 * finalized calibrations as lightweight references, and it runs a wizard that gathers a new
 * calibration's settings and asks the server to create it. It also loads either an active
 * calibration with its control layer, or a finalized calibration on its own. Every RemoteUsblCal
 * client is built on the shared channel of the GrpcRemoteClient, and the list and creation
 * requests name the sender by the configured station name. Loaded calibrations are wired to remote
 * providers and a persistence handler bound to the same database id, so later edits go back to
 * that server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Configuration.License;
using ElleVo.Framework;
using ElleVo.RemoteControl.Grpc;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.RemoteControl.UsblCals;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.ViewModels;
using Google.Protobuf.WellKnownTypes;

namespace ElleVo.UsblCal.RemoteControl.Client
{
    public class RemoteUsblCalService 
    {
        private GrpcRemoteClient client;
        private IAppConfiguration appConfig;
        private List<UsblCalibrationControl> controls;

        public RemoteUsblCalService(GrpcRemoteClient client, IAppConfiguration appConfig)
        {
            this.appConfig = appConfig;
            this.client = client;
            this.controls = new List<UsblCalibrationControl>();
        }

        /// <summary>
        /// A new client object wraps the channel on each access, so no per-client state survives
        /// between calls; only the channel is shared.
        /// </summary>
        RemoteUsblCal.RemoteUsblCalClient usblCalClient => new RemoteUsblCal.RemoteUsblCalClient(client.Channel);

        public async Task Init()
        {
        }

        public async Task<List<UsblCalReference>> QueryActiveCalibrationsAsync(CancellationToken cancellationToken)
        {
            // The reply's entries are mapped one by one into UsblCalReference values, and an empty
            // reply gives an empty list.
            var list = (await usblCalClient.GetActiveCalibrationsAsync(new RequestInfo()
            {
                SenderName = Common.Config.StationName
            }, cancellationToken: cancellationToken)).UsblCals;

            return list.Select(s => s.FromDto()).ToList();
        }

        public async Task<List<UsblCalReference>> QueryFinalizedCalibrationsAsync(CancellationToken cancellationToken)
        {
            var list = (await usblCalClient.GetFinalizedCalibrationsAsync(new RequestInfo()
            {
                SenderName = Common.Config.StationName
            }, cancellationToken: cancellationToken)).UsblCals;
            return list.Select(s => s.FromDto()).ToList();
        }

        /// <summary>
        /// Returns true only when the user accepts the wizard and the server reports success. A
        /// cancelled or closed dialog returns false without contacting the server again. A failed
        /// creation also returns false, after its message has been reported through progress.
        /// </summary>
        public async Task<bool> CreateNewRemoteCalAsync(CancellationToken cancellationToken, IProgress<string> progress)
        {
            progress.Report("Querying available data");
            // The available data is fetched before the wizard opens, because the beacon and
            // data-source pages are built from it.
            var usblCalAvailableData = (await usblCalClient.GetAvailableDataAsync(new RequestInfo()
            {
                SenderName = Common.Config.StationName
            })).FromDto();

            progress.Report("Available data received, waiting for user input");
            
            

            // create the new usbl cal wizard here
            List<IWizardScreen> vmPages = new List<IWizardScreen>();
            // These two objects are shared by the pages: the name and beacon pages get
            // calProcessingConfig, and the plan and data-source pages get controlConfig. Both are
            // merged into one creation DTO afterwards.
            UsblCalControlConfig controlConfig = new UsblCalControlConfig();
            UsblCalProcessingConfig calProcessingConfig = new UsblCalProcessingConfig();
            WizardWindow w = IoC.Get<WizardWindow>();
            w.DisplayName = "Add USBL Cal";

            var vmUsblCalName = new UsblCalNamePageViewModel(calProcessingConfig){ Parent = w };
            vmUsblCalName.ActivateWith(w);
            vmUsblCalName.DeactivateWith(w);
            var vmPlan = new PlanUsblCalWizardScreenViewModel(controlConfig){ Parent = w };
            vmPlan.ActivateWith(w);
            vmPlan.DeactivateWith(w);
            var vmBeacons = new PlanBeaconsViewModel(calProcessingConfig, usblCalAvailableData.BeaconCodes);
            var vmDataSources = new EditCalibrationDataSourcesWizardScreenViewModel(controlConfig, usblCalAvailableData){Parent = w};
            vmDataSources.ActivateWith(w);
            vmDataSources.DeactivateWith(w);
            // Pages are listed as name, beacons, plan, data sources, and the list is handed to
            // AddPages in that order.
            vmPages.Add(vmUsblCalName);
            vmPages.Add(vmBeacons);
            vmPages.Add(vmPlan);
            vmPages.Add(vmDataSources);

            w.AddPages(vmPages);
            // ShowDialog yields a nullable bool, and ?? false makes a null result count as cancel.
            if (DialogHelper.ShowDialog(w, settings: new Dictionary<string, object>()
                {
                    { "Owner", Application.Current.MainWindow },
                    { "ShowInTaskbar", false},
                    { "ResizeMode", ResizeMode.CanResize},
                    { "SizeToContent", SizeToContent.WidthAndHeight},
                }) ?? false)
            {
                // Save runs on every page before the configs are converted, so ToDto reads them
                // only after all pages have saved.
                foreach (var page in w.Pages)
                {
                    page.Save();
                }
                
                var config = Extensions.ToDto(controlConfig, calProcessingConfig);
                progress.Report("Sending config to server...");
                Trace.WriteLine("Sending USBL Cal Creation config to server");

                var result = await usblCalClient.CreateUsblCalAsync(config, cancellationToken: cancellationToken);
                progress.Report("response received. " + result.Message);
                Trace.WriteLine("Response received " + result.Message);
                
                if (result.Succeeded)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This call is synchronous. It is handed to AvailableDataProvider as a delegate, so the
        /// server is queried whenever the provider invokes it, not once here.
        /// </summary>
        private AvailableUsblCalData GetAvailableUsblCalData()
        {
            return usblCalClient.GetAvailableData(new RequestInfo()
            {
                SenderName = Common.Config.StationName
            }).FromDto();
        }

        /// <summary>
        /// Fetches the combined processing and control config for the id, then builds the
        /// calibration and the control data provider. It returns only after LoadFullCalAsync has
        /// completed.
        /// </summary>
        public async Task<UsblCalibrationControl> RetrieveRemoteCalControlAsync(int databaseId, CancellationToken cancellationToken, IProgress<string> progressVmProgress)
        {
            UsblCalInfo calInfo = new UsblCalInfo()
            {
                Id = databaseId,
                Name = String.Empty,
                IsFinalized = false
            };

            progressVmProgress.Report("Requesting configuration..");
            var config = await usblCalClient.GetActiveCalibrationConfigAsync(calInfo, cancellationToken: cancellationToken);
            progressVmProgress.Report("Configuration Received");


            UsblCalibration cal = new UsblCalibration(config.CalConfig.FromDto(),
                new RemoteStationDataProviderFactory(usblCalClient),
                new RemoteUsblCalPersistenceHandler(usblCalClient, databaseId));

            var controlConfig = config.ControlConfig.FromDto();            
            // One observer factory instance is shared by the control data provider and the
            // returned control.
            var dataObserverFactory = new RemoteDataObserverFactory(usblCalClient);
            var availableDataProvider = new AvailableDataProvider(GetAvailableUsblCalData);

            RemoteCalibrationControlDataProvider controlDataProvider = new RemoteCalibrationControlDataProvider(usblCalClient, controlConfig, databaseId, cal, dataObserverFactory);
            await controlDataProvider.LoadFullCalAsync();
            return new UsblCalibrationControl(controlConfig, controlDataProvider, cal, dataObserverFactory, availableDataProvider);
        }
        
        /// <summary>
        /// Builds a finalized calibration with no control layer and no full data load. Its
        /// persistence handler is still bound to the given id.
        /// </summary>
        public async Task<UsblCalibration> RetrieveFinalizedCalAsync(int id, CancellationToken cancellationToken, IProgress<string> progressVmProgress)
        {
            UsblCalInfo calInfo = new UsblCalInfo()
            {
                Id = id,
                Name = String.Empty,
                IsFinalized = false
            };

            progressVmProgress.Report("Requesting configuration..");
            var processingConfigDto = await usblCalClient.GetFinalizedCalibrationConfigAsync(calInfo, cancellationToken: cancellationToken);
            progressVmProgress.Report("Configuration Received");
            
            
            return new UsblCalibration(processingConfigDto.FromDto(),
                new RemoteStationDataProviderFactory(usblCalClient),
                new RemoteUsblCalPersistenceHandler(usblCalClient, id));


        }
    }

    /// <summary>
    /// Immutable pair of a success flag and a message.
    /// </summary>
    class Result
    {
        public Result(bool result, string message)
        {
            Status = result;
            Message = message;
        }
        public bool Status { get; }
        
        public string Message { get; }
    }

    /// <summary>
    /// Copies the id and name from a StationInfo once, then keeps only the latest logging state.
    /// Update overwrites the state with no history, and State holds its default value until the
    /// first Update.
    /// </summary>
    class StationMonitor 
    {
        public StationMonitor(StationInfo station)
        {
            Id = station.Id;
            Name = station.Name;
        }

        public int Id { get; }
        public string Name { get; }

        public UsblCalLoggingState State { get; private set; }

        public void Update(UsblCalLoggingState state)
        {
            State = state;
        }
    }
}
