/*
 * Supplies the context menu items for a vehicle on a Maps3DX layer. "Edit" opens the vehicle
 * configuration dialog with Ok and Cancel buttons. "Track" opens the guidance wizard with the
 * vehicle's guidance body preselected. Both commands are enabled only while Security.IsSupervisor
 * is true, and each item's header is prefixed with the vehicle name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Guidance.ViewModels;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    internal class VehicleMenuProvider : IMenuProvider
    {
        /// <summary>
        /// The vehicle every command acts on; it is fixed at construction.
        /// </summary>
        private readonly Vehicle vehicle;

        public VehicleMenuProvider(Vehicle vehicle)
        {
            this.vehicle = vehicle;            
        }

        public List<MenuItem> GetMenuItems()
        {
            var items = new List<MenuItem>
            {
                new MenuItem
                {
                    // A vehicle named "A" gets the headers "A Edit" and "A Track". The Track
                    // command is also enabled through CanEdit.
                    Header       = $"{vehicle.Name} Edit",
                    Command      = new DelegateResultCommand(Edit,() => CanEdit()),
                },
                new MenuItem
                {
                    Header       = $"{vehicle.Name} Track",
                    Command      = new DelegateResultCommand(Track, () => CanEdit())
                }
            };
            return items;            
        }

        public Projected2D MousePosition
        {
            get; set;
        }

        private IEnumerable<IResult> Track()
        {
            var viewModel = new GuidanceWizardViewModel
            {
                SelectedFromItem = vehicle.GuidanceBody                
            };
            yield return Show.ScreenDialog(viewModel);
        }
        private IEnumerable<IResult> Edit()
        {
            // The dialog receives the vehicle itself, with both Ok and Cancel buttons.
            var viewModel = new ConfigureVehicleViewModel(vehicle, DialogButtons.Ok | DialogButtons.Cancel);            
            yield return Show.ScreenDialog(viewModel);
        }

        private bool CanEdit()
        {
            return Security.IsSupervisor;
        }

        private IEnumerable<IResult> ClearHistory()
        {
            // Clears the history of every offset location on the vehicle in one call.
            vehicle.ClearAllOffsetHistories();
            yield break;
        }

        private bool CanClearHistory()
        {
            // True when at least one offset location has history enabled; FirstOrDefault returns
            // null when none match.
            return vehicle.OffsetLocations.FirstOrDefault(o => o.IsHistoryEnabled) != null;
        }
    }
}
