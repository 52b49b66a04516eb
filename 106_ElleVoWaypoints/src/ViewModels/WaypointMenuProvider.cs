/*
 * Supplies the context menu for one waypoint on the map: an Edit item that opens the waypoint in a
 * Save/Cancel dialog, and a Track From item that opens the guidance wizard with that waypoint
 * preselected. Both commands wrap iterator methods whose single result is the dialog to show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Guidance.ViewModels;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.NavViewCore.Guidance;
using Show = ElleVo.Framework.Results.Show;

namespace ElleVo.Waypoints.ViewModels
{
    internal class WaypointMenuProvider : IMenuProvider
    {
        private IWaypointService waypointService;
        private Waypoint waypoint;

        public WaypointMenuProvider(IWaypointService waypointService, Waypoint waypoint)
        {
            this.waypointService = waypointService;
            this.waypoint = waypoint;
        }

        /// <summary>
        /// The body is an iterator, so the view model and dialog are created only when the command
        /// enumerates the results.
        /// </summary>
        IEnumerable<IResult> Edit(Waypoint waypoint)
        {
            WaypointViewModel viewModel = new WaypointViewModel(waypoint, waypointService);
            viewModel.DialogButtons = DialogButtons.SaveCancel;
            var results = Show.ScreenDialog(viewModel);
            yield return results;
        }

        IEnumerable<IResult> TrackFrom(Waypoint waypoint)
        {
            // Matches the guidance object by the waypoint's Id; if none matches, the wizard opens
            // with a null SelectedToItem.
            var guidanceObject = IoC.Get<IGuidanceObjectService>().AllItems.FirstOrDefault(i => i.Id == waypoint.Id);


            GuidanceWizardViewModel model = new GuidanceWizardViewModel();
            model.DialogButtons = DialogButtons.SaveCancel;
            model.SelectedToItem = guidanceObject;
            var results = Show.ScreenDialog(model);
            yield return results;

        }

        private bool CanEdit()
        {
            return true;
        }

        /// <summary>
        /// Both items pass the waypoint given to the constructor, and both use CanEdit, so both are
        /// always enabled.
        /// </summary>
        public List<MenuItem> GetMenuItems()
        {
            return new List<MenuItem>
            {
                new MenuItem() {Header = "Edit",Command = new DelegateResultCommand(()=> Edit(waypoint),()=> CanEdit())},
                new MenuItem() {Header = "Track From",Command = new DelegateResultCommand(()=> TrackFrom(waypoint),()=> CanEdit())},
            };
        }

    }
}
