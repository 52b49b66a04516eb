/*
 * Exported through MEF as a position handler that turns a supplied position, name, description and
 * elevation into a new active waypoint. With showDialog set, the waypoint is shown in an edit
 * dialog and added only when the dialog returns true, after its changes are saved. Otherwise it is
 * added directly on a thread-pool task. Any exception is shown to the user in a message box.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Waypoints
{
    [Export(typeof(IAcceptPosition))]
    class WaypointFromPosition : IAcceptPosition
    {
        private readonly IWaypointService waypointService;

        public Guid Id { get; } = new Guid("C5F0E31D-3075-4F17-BC6C-9762486FFD0B"); // NOTE: this needs to be changed if the class is copied!

        [ImportingConstructor]
        public WaypointFromPosition(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
        }

        public string Name => "Create Waypoint";
        public string Description => "Create a new waypoint from the position";

        public async Task AcceptPosition(string name, string description, string category, Geographic2D geographic2D, Length elevation, bool showDialog)
        {
            try
            {
                // The Name setter cuts names over 50 characters.
                var wpt = new Waypoint(waypointService.FileSyncService)
                {
                    Name = name,
                    Description = description,
                    Geographic2D = geographic2D,
                    Elevation = elevation,
                    Active = true
                };

                // A null or empty category keeps the waypoint's default category.
                if (!string.IsNullOrEmpty(category))
                {
                    wpt.Category = category;
                }

                if (showDialog)
                {
                    var dialog = new ViewModels.WaypointViewModel(wpt, waypointService)
                    {
                        DialogButtons = DialogButtons.OKApplyCancel
                    };

                    // A null dialog result counts as cancelled. SaveChanges runs before Add so the
                    // edited values are what gets stored.
                    if (DialogHelper.ShowDialog(dialog).GetValueOrDefault())
                    {
                        dialog.SaveChanges();

                        // When added, the MapOverlayAdaptor will add a graphic to the layer if the
                        // waypoint is within the view.
                        waypointService.Add(wpt, true);
                    }
                }
                else
                {
                    // For quick access, uses a separate thread
                    await Task.Run(() =>
                    {
                        // Because the task is awaited, an exception thrown by Add still reaches
                        // the catch below.
                        waypointService.Add(wpt, true);
                    });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            return;
        }

        /// <summary>
        /// Both flags are false.
        /// </summary>
        public bool RequireMultiplePoints => false;
        public bool RequireSinglePoint => false;
    }
}
