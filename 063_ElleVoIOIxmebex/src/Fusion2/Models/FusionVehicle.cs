/*
 * Wraps one Fusion 2 vehicle record and keeps a FusionSolution for each solution id the vehicle
 * lists, with each solution's data source attached under the vehicle's. A vehicle update, whether
 * pushed or returned by the acoustics request, replaces the record, resyncs the solution list and
 * raises Changed. A change in any solution raises Changed as well. Position, orientation and
 * solution updates are routed by solution id and are dropped when no solution matches. Id is
 * derived from the vehicle's fusion id, and the record is stored in XML as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json.Linq;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// One vehicle of the fusion system; its solutions publish under its DataSource.
    /// </summary>
    internal class FusionVehicle : IUniqueName
    {
        public FusionVehicle(Vehicle vehicle, IFusion2ProtocolImpl fusion2ProtocolImpl)
        {
            Vehicle = vehicle;
            Fusion2ProtocolImpl = fusion2ProtocolImpl;

            // The vehicle must not be null, because its ID is read here.
            Id = IxmebexSerializer.ToGuid(vehicle.ID);
            DataSource = new DataSource(this);
            Solutions = new List<FusionSolution>();

            // This runs after Solutions and DataSource exist, because UpdateSolutions adds to
            // both.
            UpdateSolutions(vehicle);
        }

        #region Serialization

        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XElement("Vehicle", IxmebexSerializer.JsonSerialize(Vehicle)));
        }

        /// <summary>
        /// Returns null when the element holds no vehicle.
        /// </summary>
        public static Vehicle CreateVehicle(XElement element)
        {
            var vehicle = (string) element?.Element("Vehicle");
            // A missing element gives null; text that is not JSON makes JObject.Parse throw.
            return vehicle == null ? null : JObject.Parse(vehicle).ToObject<Vehicle>();
        }

        #endregion

        public Guid Id { get; }

        /// <summary>
        /// Unlike Name, this reads Vehicle without a null check.
        /// </summary>
        public string FusionId => Vehicle.ID;

        public string Name => Vehicle?.Name ?? "--";
        public string Description => Name;

        public IFusion2ProtocolImpl Fusion2ProtocolImpl { get; }

        public DataSource DataSource { get; }

        public Vehicle Vehicle { get; private set; }

        public List<FusionSolution> Solutions { get; }

        public event EventHandler Changed;

        private void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateVehicle(Vehicle vehicle)
        {
            // A null record leaves the current one in place and raises no Changed.
            if (vehicle == null) return;

            Vehicle = vehicle;
            UpdateSolutions(vehicle);

            NotifyChanged();
        }

        public async Task UpdateVehicleAcousticsAsync(bool isEnabled)
        {
            // The returned record goes through UpdateVehicle, so a null reply changes nothing.
            var vehicle = await Fusion2ProtocolImpl.UpdateVehicleAcousticsAsync(FusionId, isEnabled);
            UpdateVehicle(vehicle);
        }

        public void UpdateSolution(Solution solution)
        {
            // An update for an id that is not held is ignored; new solutions only appear through
            // UpdateSolutions.
            Solutions.FirstOrDefault(i => i.FusionId == solution?.Id)?.UpdateSolution(solution);
        }

        public void UpdatePosition(string solutionId, Position position, FusionSystemConfig systemConfig)
        {
            Solutions.FirstOrDefault(i => i.FusionId == solutionId)?.UpdatePosition(position, systemConfig);
        }

        public void UpdateOrientation(string solutionId, Orientation orientation, FusionSystemConfig systemConfig)
        {
            Solutions.FirstOrDefault(i => i.FusionId == solutionId)?.UpdateOrientation(orientation, systemConfig);
        }

        /// <summary>
        /// Adds the solutions that the vehicle names and removes the others; a vehicle without a
        /// solution list keeps the current ones.
        /// </summary>
        private void UpdateSolutions(Vehicle vehicle)
        {
            if (vehicle.Solutions == null) return;

            // The loop treats a null solution as an id not yet held and a null id as a held
            // solution no longer listed; matched pairs are left alone. ToList takes all the pairs
            // before the loop changes Solutions.
            foreach (var (solution, solutionId) in Solutions.FullOuterJoin(vehicle.Solutions, (s, id) => s.FusionId == id).ToList())
            {
                if (solution == null)
                {
                    // A new solution starts with only its id and the vehicle id; its name and
                    // periods are left null here.
                    var fusionSolution = new FusionSolution(new Solution(solutionId, null, vehicle.ID, null, null), Fusion2ProtocolImpl);
                    fusionSolution.Changed += OnSolutionChanged;
                    Solutions.Add(fusionSolution);
                    DataSource.AddChild(fusionSolution.DataSource);
                }
                else if (solutionId == null)
                {
                    // Unsubscribing stops a removed solution from raising Changed on this vehicle.
                    solution.Changed -= OnSolutionChanged;
                    Solutions.Remove(solution);
                    DataSource.RemoveChild(solution.DataSource);
                }
            }
        }

        private void OnSolutionChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }
    }
}
