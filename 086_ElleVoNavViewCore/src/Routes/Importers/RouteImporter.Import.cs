using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes.Importers
{
    public partial class RouteImporter
    {
        /// <summary>
        /// Reads a route from a text file with the mapped columns: one node per data line, in file
        /// order, positions taken from the input CRS to the working one. The route is named after the
        /// file. A node with an invalid position throws, so no route is made from a partly read file;
        /// lines that do not parse into fields are skipped, as the import helpers report them.
        /// </summary>
        private static async Task<Route> ImportRoute(ImportSettings importSettings, string fileName, IHorizontalCrs inputCrs)
        {
            // -1 marks a field that is not mapped; a name mapped to more than one column takes the last.
            int nameIndex = -1, descriptionIndex = -1, latitudeIndex = -1, longitudeIndex = -1, eastingIndex = -1,
                northingIndex = -1, depthIndex = -1, elevationIndex = -1, radiusIndex = -1, stationIndex = -1;

            for (var i = 0; i < importSettings.FieldDefinitions.Count; i++)
            {
                switch (importSettings.FieldDefinitions[i].Name)
                {
                    case Name: nameIndex = i; break;
                    case Description: descriptionIndex = i; break;
                    case Latitude: latitudeIndex = i; break;
                    case Longitude: longitudeIndex = i; break;
                    case Easting: eastingIndex = i; break;
                    case Northing: northingIndex = i; break;
                    case Depth: depthIndex = i; break;
                    case Elevation: elevationIndex = i; break;
                    case Radius: radiusIndex = i; break;
                    case ScaledStation: stationIndex = i; break;
                }
            }

            var records = await ImportHelpers.Import(fileName, importSettings);

            var nodes = new List<Node>();
            foreach (var row in records)
            {
                if (row == null || row.Count == 0)
                {
                    continue;
                }

                nodes.Add(NodeBuilder.Create(row, nameIndex, descriptionIndex, latitudeIndex, longitudeIndex,
                    eastingIndex, northingIndex, depthIndex, elevationIndex, radiusIndex, stationIndex, inputCrs));
            }

            var route = new Route { Name = Path.GetFileNameWithoutExtension(fileName) };
            route.SetNodes(nodes);
            return route;
        }
    }
}
