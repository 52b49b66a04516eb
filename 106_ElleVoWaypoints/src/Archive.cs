/*
 * Saves waypoints to a timestamped XML archive and reads such archives back. ArchiveWaypoints
 * writes a WaypointArchive root carrying the project name, with one Waypoint child per waypoint,
 * under the project's Archive/Waypoints folder. It reports the outcome in a message box.
 * GetWaypointsFromArchive loads each chosen file with that root and rebuilds a Waypoint from every
 * Waypoint element. WaypointFields groups one FieldDefinition per waypoint attribute.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Waypoints
{
    public class WaypointFields
    {
        public FieldDefinition NameField { get; set; }

        public FieldDefinition EastingField { get; set; }

        public FieldDefinition NorthingField { get; set; }

        public FieldDefinition LatitudeField { get; set; }

        public FieldDefinition LongitudeField { get; set; }

        public FieldDefinition ElevationField { get; set; }

        public FieldDefinition DepthField { get; set; }

        public FieldDefinition DescriptionField { get; set; }
    }

    public static class Archive
    {
        public static bool ArchiveWaypoints(IEnumerable<Waypoint> waypoints)
        {
            try
            {
                DateTime time = TimeController.UtcNow;

                // The name uses UTC, not local time: the yyyy-MM-dd date is followed directly by
                // HHmmss, so 09:05:07 gives "...090507 Waypoint Archive.4dw".
                string outFile = Path.Combine(Config.LocalWorkingProjectFolder, "Archive", "Waypoints", string.Format("{0}{1} Waypoint Archive", time.ToString("yyyy-MM-dd"), time.ToString("HHmmss")) + ".4dw");
                XElement docElement = new XElement("WaypointArchive", new XAttribute("Project", Config.ProjectName));
                foreach (Waypoint waypoint in waypoints)
                    docElement.Add(waypoint.ToXElement("Waypoint"));

                XDocumentHelper.SaveDocument(outFile, new XComment("4MelbeVel Archived Waypoints"), docElement);
                MessageBox.Show("Data successfully archived to " + outFile);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error archiving data: " + ex.Message);
                return false;
            }
        }

        public static List<Waypoint> GetWaypointsFromArchive(IEnumerable<string> fileNames, IFileSyncService fileSyncService, out bool? result)
        {
            result = null;
            List<Waypoint> waypoints = new List<Waypoint>();
            foreach (string fileName in fileNames)
            {
                XElement docElement = XDocumentHelper.LoadDocument(fileName, "WaypointArchive");
                // A file that LoadDocument returns as null is skipped without notice.
                if (docElement == null)
                    continue;

                var elements = docElement.Elements("Waypoint");

                if (elements == null) continue;
                if (elements.Any() != true) continue;

                foreach (XElement element in elements)
                {
                    Waypoint wp = new Waypoint(element, fileSyncService);
                    // Every loaded waypoint gets a fresh Id and is flagged IsUpdated, so importing
                    // the same archive twice yields distinct waypoints.
                    wp.Id = Guid.NewGuid();
                    wp.IsUpdated = true;
                    waypoints.Add(wp);
                }
            }

            // Set to true after the loop even if no file produced a waypoint, in which case the
            // list is empty.
            result = true;
            return waypoints;
        }

        /// <summary>
        /// Drops every character that Path.GetInvalidFileNameChars lists; null or empty input gives
        /// an empty string.
        /// </summary>
        private static string RemoveInvalidChars(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            char[] invalidChars = Path.GetInvalidFileNameChars();
            return new string(input.Where(s => !invalidChars.Contains(s)).ToArray());
        }
    }
}
