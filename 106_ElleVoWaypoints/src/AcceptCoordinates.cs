/*
 * Turns map coordinates into new waypoints, and is exported through MEF as an IAcceptCoordinates
 * entry named "Waypoint". Both Process overloads route each coordinate to CreateWaypoint. It
 * converts the coordinate to geographic form and builds a waypoint seeded from the last stored
 * waypoint. It then shows that waypoint in an OK/Cancel dialog and adds it to the waypoint service
 * only when the user confirms. Security.IsUser gates both CanProcess checks.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.Waypoints.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.Waypoints
{
    [Export(typeof(IAcceptCoordinates))]
    internal class AcceptCoordinates
        : IAcceptCoordinates,
        IDisposable
    {
        private readonly IWaypointService waypointService;

        public string DisplayName => "Waypoint";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        [ImportingConstructor]
        public AcceptCoordinates(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
            // Null means this acceptor offers no nested entries.
            Children = null;
        }

        public bool CanProcess(Projected2D coordinate) => Security.IsUser && coordinate.IsValid;

        public void Process(Projected2D coordinate)
        {
            if (!CanProcess(coordinate)) return;
            CreateWaypoint(coordinate);
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            if (coordinates == null) return false;
            // A null, empty or one-element list returns false, so a list is only accepted with two
            // or more coordinates.
            return Security.IsUser && coordinates.Count > 1;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            // Each coordinate opens its own dialog; invalid ones are dropped inside
            // CreateWaypoint.
            foreach (var coordinate in coordinates)
                CreateWaypoint(coordinate);
        }

        private void CreateWaypoint(Projected2D coordinate)
        {
            if (!coordinate.IsValid)
                return;

            Geographic2D location = coordinate.ToGeographic2D();

            Waypoint newWp = new Waypoint(waypointService.FileSyncService)
            { Name = DateTime.Now.ToDateTimeUserString(), Geographic2D = location, Active = true };
            Waypoint lastWp = waypointService.Waypoints.LastOrDefault();

            // UpdateFrom copies the last waypoint's settings, so location, elevation, Active and
            // Category are set again after it, or the previous waypoint's values would remain.
            if (lastWp is not null)
            {
                newWp.UpdateFrom(lastWp);
                newWp.Geographic2D = location;
                newWp.Elevation = Length.EmptyElevation;
                newWp.Active = true;
                newWp.Category = Waypoint.DefaultCategory;
            }

            WaypointViewModel waypointViewModel = new WaypointViewModel(newWp, waypointService) { DialogButtons = DialogButtons.OkCancel };
            var dialogResult = DialogHelper.ShowDialog(waypointViewModel);
            // A null (closed) or false result discards the new waypoint; on OK the dialog's edits
            // are saved before the waypoint is handed to the service.
            if (dialogResult == true)
            {
                waypointViewModel.SaveChanges();
                waypointService.Add(newWp, true);
            }
        }

        public void Dispose()
        {
        }
    }
}
