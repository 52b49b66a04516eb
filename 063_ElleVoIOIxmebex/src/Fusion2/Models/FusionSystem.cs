/*
 * Holds the model of one Fusion system: its config, the last system response, and the vehicles
 * with their solutions. It also keeps a data source tree that mirrors the vehicle list. Init
 * starts a loop with a 5 s interval. Each pass queries the system, the vehicle list, each vehicle
 * and each solution, and the loop stops itself after the first complete pass.
 * DownloadFusionConfiguration starts the loop again. Live position and orientation updates are
 * routed to vehicles by their Fusion id. The config is handed out and taken in as copies, and
 * setting it raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    class FusionSystem : IFusionSystem, IUniqueName
    {
        /// <summary>
        /// Runs DoPeriodic. A pass that throws is caught inside DoPeriodic and does not stop the
        /// loop; only a complete pass stops it.
        /// </summary>
        private readonly AsyncProcessingLoop periodicAsync;
                
        #region Constructor
        
        public FusionSystem(Guid id, IFusion2ProtocolImpl fusion2ProtocolImpl)
        {
            Id = id;
            Fusion2ProtocolImpl = fusion2ProtocolImpl;

            Vehicles = new List<FusionVehicle>();

            DataSource = new DataSource(this);

            FusionSystemConfig = new FusionSystemConfig();

            periodicAsync = new AsyncProcessingLoop();
        }

        #endregion

        #region Serialization

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                FusionSystemConfig.ToXElement("SystemConfig"));

            // The Vehicles element is written only when at least one vehicle exists.
            if (Vehicles.Any())
            {
                var xVehicles = new XElement("Vehicles");
                element.Add(xVehicles);

                foreach (var vehicle in Vehicles)
                {
                    xVehicles.Add(vehicle.ToXElement("Vehicle"));
                }
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The explicit operator returns null for a missing or unreadable element, so the
            // current config is kept in that case.
            FusionSystemConfig = (FusionSystemConfig) element.Element("SystemConfig") ?? FusionSystemConfig;

            var xVehicles = element.Element("Vehicles");
            if (xVehicles != null)
            {
                // Restored vehicles are appended to the existing list rather than replacing it.
                // Entries for which CreateVehicle returns null are skipped.
                foreach (var xVehicle in xVehicles.Elements("Vehicle"))
                {
                    var vehicle = FusionVehicle.CreateVehicle(xVehicle);
                    if (vehicle != null)
                    {
                        AddVehicle(new FusionVehicle(vehicle, Fusion2ProtocolImpl));
                    }
                }
            }
        }
        #endregion

        public Guid Id { get; }

        public IFusion2ProtocolImpl Fusion2ProtocolImpl { get; }

        public string Name => SystemResponse?.Type ?? "--";
        public string Description => SystemResponse?.Version ?? "--";
        /// <summary>
        /// Shows "Fusion" until a system response has been received.
        /// </summary>
        public string DisplayName => SystemResponse == null ? "Fusion" : SystemResponse?.DisplayString;

        public event EventHandler Changed;

        private void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public DataSource DataSource { get; }
        public SystemResponse SystemResponse { get; private set; }
        public FusionSystemConfig FusionSystemConfig { get; private set; }

        public List<FusionVehicle> Vehicles { get; private set; }

        public void Init()
        {
            // The interval is set only here, so DownloadFusionConfiguration relies on Init having
            // run first.
            this.periodicAsync.Interval = TimeSpan.FromSeconds(5);
            this.periodicAsync.Start(DoPeriodic, CancellationToken.None);
        }

        public void Cleanup()
        {
            this.periodicAsync.Stop();
        }

        public void DownloadFusionConfiguration()
        {
            this.periodicAsync.Start(DoPeriodic, CancellationToken.None);
        }

        /// <summary>
        /// The order matters. The vehicle list is reconciled first, so that details are then
        /// fetched only for current vehicles, and solution details are fetched only for each
        /// vehicle's known solutions. Any exception ends the pass early and traces its message. In
        /// that case Changed is not raised and the loop is not stopped.
        /// </summary>
        private async Task DoPeriodic()
        {
            try
            {
                var systemResponse = await Fusion2ProtocolImpl.GetSystemAsync();
                this.SystemResponse = systemResponse;

                // Get all the vehicles.
                // This will remove stale vehicles and add new ones
                var vehics = await Fusion2ProtocolImpl.GetVehiclesAsync();
                UpdateVehicles(vehics);

                // For each vehicle
                foreach (var vehicle in Vehicles)
                {
                    // Get all the details
                    var havehicle = await Fusion2ProtocolImpl.GetVehicleAsync(vehicle.FusionId);
                    UpdateVehicle(havehicle);

                    // For each solution
                    foreach (var solution in vehicle.Solutions)
                    {
                        // Get all the details
                        var hasolution = await Fusion2ProtocolImpl.GetSolutionAsync(solution.FusionId);
                        vehicle.UpdateSolution(hasolution);
                    }
                }

                NotifyChanged();
                // Stopping after a full pass makes the download happen once, until
                // DownloadFusionConfiguration is called.
                periodicAsync.Stop();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        public FusionSystemConfig GetFusionSystemConfig()
        {
            // A copy is returned so that callers cannot change the live config without going
            // through SetFusionSystemConfig.
            return new FusionSystemConfig(FusionSystemConfig);
        }

        public void SetFusionSystemConfig(FusionSystemConfig config)
        {
            FusionSystemConfig = new FusionSystemConfig(config);
            NotifyChanged();
        }

        public void UpdateSystem(SystemResponse systemResponse)
        {
            SystemResponse = systemResponse;
        }

        public void UpdateVehicles(List<Vehicle> vehicles)
        {
            if (vehicles == null) return;

            // compare the ids of the old and the replacement vehicles
            var vehicleToRemoveOrUpdate = Vehicles.FullOuterJoin(vehicles,
                (fusionVehicle, vehicle) => fusionVehicle.FusionId == vehicle.ID).ToList();

            foreach (var tuple in vehicleToRemoveOrUpdate)
            {
                if (tuple.Item1 == null)
                {
                    AddVehicle(new FusionVehicle(tuple.Item2, Fusion2ProtocolImpl));
                }
                else if (tuple.Item2 == null)
                {
                    RemoveVehicle(tuple.Item1);
                }
                else
                {
                    UpdateVehicle(tuple.Item2);
                }
            }
        }

        public void UpdateVehicle(Vehicle vehicle)
        {
            if (vehicle == null) return;

            // A vehicle that is not in the list is ignored; it is only added through
            // UpdateVehicles.
            var fVehicle = Vehicles.FirstOrDefault(i => i.FusionId == vehicle.ID);

            fVehicle?.UpdateVehicle(vehicle);
        }

        public void UpdateSolution(string vehicleId, Solution solution)
        {
            if (vehicleId == null || solution == null) return;

            var vehicle = Vehicles.FirstOrDefault(i => i.FusionId == vehicleId);

            vehicle?.UpdateSolution(solution);
        }

        public void UpdatePosition(string vehicleId, string solutionId, Position position)
        {
            if (vehicleId == null || solutionId == null || position == null) return;

            var vehicle = Vehicles.FirstOrDefault(i => i.FusionId == vehicleId);

            // The live config is passed, so each sample uses the current time rule and latency.
            vehicle?.UpdatePosition(solutionId, position, FusionSystemConfig);
        }

        public void UpdateOrientation(string vehicleId, string solutionId, Orientation orientation)
        {
            if (vehicleId == null || solutionId == null || orientation == null) return;

            var vehicle = Vehicles.FirstOrDefault(i => i.FusionId == vehicleId);

            vehicle?.UpdateOrientation(solutionId, orientation, FusionSystemConfig);
        }

        /// <summary>
        /// Adds to both the list and the data source tree, keeping them in step; RemoveVehicle
        /// undoes both.
        /// </summary>
        private void AddVehicle(FusionVehicle vehicle)
        {
            if (vehicle == null) return;

            Vehicles.Add(vehicle);
            DataSource.AddChild(vehicle.DataSource);
        }

        private void RemoveVehicle(FusionVehicle vehicle)
        {
            if (vehicle == null) return;

            Vehicles.Remove(vehicle);
            DataSource.RemoveChild(vehicle.DataSource);
        }
    }
}
