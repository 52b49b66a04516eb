/*
 * Runs the review step of a waypoint import wizard: each time the page is entered it clears its
 * list, parses every selected file with the import settings, and turns each parsed row into a
 * waypoint view model. A row is kept only if it yields a valid position, taken from latitude and
 * longitude or else from easting and northing. The resulting collection is what the page binds to
 * and what GetWaypoints hands back. When the user leaves the page, pending edits on each row are
 * saved.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Waypoints.ViewModels
{
    public class ImportWaypointsAcceptViewModel : AsyncConfigurationWizardPageViewModel
    {


        private readonly IWaypointService categoryProvider;
        private IEnumerable<string> fileNames;
        private ImportSettings importFileSettings;
        /// <summary>
        /// Only stores its inputs; nothing is parsed until OnArriving calls LoadWaypoints.
        /// </summary>
        public ImportWaypointsAcceptViewModel( ImportSettings importFileSettings, IEnumerable<string> fileNames, IWaypointService categoryProvider)
        {
            WaypointVMs = new BindableCollection<WaypointViewModel>();

            this.fileNames = fileNames;
            this.categoryProvider = categoryProvider;
            this.importFileSettings = importFileSettings;

            DisplayName = "Review Waypoints Import";

        }
        /// <summary>
        /// Computed on every read, so bindings only see a new count through the notification raised
        /// at the end of LoadWaypoints.
        /// </summary>
        public int NumberOfWaypoints => WaypointVMs.Count();
        private async Task LoadWaypoints()
        {
            // Without files or field definitions nothing is parsed, but the count notification
            // below still fires, so a view shows zero rather than a stale value.
            if (fileNames != null && fileNames.Any() && importFileSettings != null && importFileSettings.FieldDefinitions.Any())
            {
                foreach (var fileName in fileNames)
                {
                    var fileStuff = await ImportHelpers.Import(fileName, importFileSettings, true);
                    // Each row is a set of fields tagged with a FieldType and a Value; a waypoint
                    // is built from whichever fields the row holds.
                    foreach (var row in fileStuff)
                    {

                        var waypoint = new Waypoint(categoryProvider.FileSyncService);
                        // Starting as Invalid means a row with no usable coordinates fails the
                        // validity check at the end and is dropped.
                        waypoint.Geographic2D = Geographic2D.Invalid;

                        // Only the first field of each type counts; a Value that is not a string
                        // leaves the name null because of the as cast.
                        var name = row.Where(s => s.FieldType == FieldType.Name).FirstOrDefault();
                        if (name != null )
                        {
                            waypoint.Name = name.Value as string;
                        }
                        var description = row.Where(s => s.FieldType == FieldType.Description).FirstOrDefault();
                        if (description != null )
                        {
                            waypoint.Description = description.Value as string;
                        }
                        var category = row.Where(s => s.FieldType == FieldType.Category).FirstOrDefault();
                        if (category != null )
                        {
                            waypoint.Category = category.Value as string;
                        }

                        var lat = row.Where(s => s.FieldType == FieldType.Latitude).FirstOrDefault();
                        var lon = row.Where(s => s.FieldType == FieldType.Longitude).FirstOrDefault();

                        // Geographic coordinates take precedence; projected ones are tried only
                        // when latitude or longitude is absent or of the wrong type.
                        if (lat != null && lon != null && lat.Value is Latitude && lon.Value is Longitude)
                        {
                            waypoint.Geographic2D = new Geographic2D((Latitude)lat.Value, (Longitude)lon.Value);
                        }
                        else
                        {
                            var east = row.Where(s => s.FieldType == FieldType.Easting).FirstOrDefault();
                            var north = row.Where(s => s.FieldType == FieldType.Northing).FirstOrDefault();
                            if (east != null && north != null && east.Value is Length && north.Value is Length)
                            {
                                // Projected2D takes northing first and easting second, the reverse
                                // of the lookup order above.
                                var projected2d = new Projected2D((Length)north.Value,(Length)east.Value);
                                waypoint.Geographic2D = projected2d.ToGeographic2D();
                            }
                        }

                        var elevation = row.Where(s => s.FieldType == FieldType.EllipsoidalElevation).FirstOrDefault();
                        if (elevation != null && elevation.Value is Length len)
                        {
                            // The ellipsoidal value is stored as given.
                            waypoint.Elevation = len;
                        }

                        // Assigned after the ellipsoidal value, so when a row has both, the mean
                        // sea level elevation is the one kept.
                        var elev1 = row.Where(s => s.FieldType == FieldType.MeanSeaLevelElevation).FirstOrDefault();
                        if (elev1 != null && elev1.Value is Length le1)
                        {
                            waypoint.Elevation = le1;
                        }



                        // For example, a row with a name but no latitude, longitude, easting or
                        // northing keeps Geographic2D.Invalid and is skipped without any message.
                        if (waypoint.Geographic2D.IsValid)
                        {
                            WaypointVMs.Add(new WaypointViewModel(waypoint, categoryProvider));
                        }

                    }
                }
            }
            NotifyOfPropertyChange("NumberOfWaypoints");
        }
      



        public BindableCollection<WaypointViewModel> WaypointVMs { get; set; }

        /// <summary>
        /// Returns the underlying Waypoint objects in list order, including any edits already saved
        /// on their view models.
        /// </summary>
        public List<Waypoint> GetWaypoints()
        {
            return WaypointVMs.Select(s => s.Waypoint).ToList();

        }



        /// <summary>
        /// Clearing first keeps a return visit to this page from adding the same rows twice.
        /// </summary>
        public override async Task<bool> OnArriving()
        {
            WaypointVMs.Clear();
            await LoadWaypoints();
            return true;
        }
        /// <summary>
        /// Saves only rows that report changes, and never blocks leaving the page.
        /// </summary>
        public override async Task<bool> OnLeaving()
        {
            foreach (var item in WaypointVMs)
            {
                if (item.HasChanges())
                {
                    item.SaveChanges();
                }
            }
            return true;
        }
        public override bool IsValid()
        {
            return true;
        }
    }
}
