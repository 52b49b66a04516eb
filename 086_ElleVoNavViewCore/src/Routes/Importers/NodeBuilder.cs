using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Routes.Importers
{
    /// <summary>
    /// This class creates new <see cref="Node"/> objects.
    /// </summary>
    internal static class NodeBuilder
    {
        /// <summary>
        /// Create a <see cref="Node"/> having the specified data.
        /// </summary>
        /// <param name="fields">The values for the fields to be used by the node</param>
        /// <param name="nameIndex">The index of field designated to be the source of the Name</param>
        /// <param name="descriptionIndex">The index of field designated to be the source of the Description</param>
        /// <param name="latitudeIndex">The index of field designated to be the source of the Latitude</param>
        /// <param name="longitudeIndex">The index of field designated to be the source of the Longitude</param>
        /// <param name="eastingIndex">The index of field designated to be the source of the Easting</param>
        /// <param name="northingIndex">The index of field designated to be the source of the Northing</param>
        /// <param name="depthIndex">The index of field designated to be the source of the Depth</param>
        /// <param name="elevationIndex">The index of field designated to be the source of the Elevation</param>
        /// <param name="radiusIndex">The index of field designated to be the source of the Radius</param>
        /// <param name="stationIndex">The index of field designated to be the source of the Station</param>
        /// <param name="inputCrs">The source crs of the coordiantes</param>
        /// <returns>The new <see cref="Node"/></returns>
        public static Node Create(
            IList<FieldDefinition> fields,
            int nameIndex,
            int descriptionIndex,
            int latitudeIndex,
            int longitudeIndex,
            int eastingIndex,
            int northingIndex,
            int depthIndex,
            int elevationIndex,
            int radiusIndex,
            int stationIndex,
            IHorizontalCrs inputCrs)
        {
            if (fields == null) return null;

            var node = new Node();

            if (nameIndex >= 0) WithName(node, fields[nameIndex]);
            if (descriptionIndex >= 0) WithDescription(node, fields[descriptionIndex]);

            // Geographic input wins only when both latitude and longitude are mapped; otherwise
            // easting and northing indexes are used directly, so a negative index there fails on
            // the list access.
            if (latitudeIndex >= 0 && longitudeIndex >= 0)
            {
                WithGeographic2D(node, fields[latitudeIndex], fields[longitudeIndex],
                    inputCrs as Geodetics.IGeographic2DCrs);
            }
            else
            {
                WithProjected2D(node, fields[eastingIndex], fields[northingIndex], inputCrs as Geodetics.IProjectedCrs);
            }

            // Depth takes precedence; elevation is read only when no depth column is mapped.
            if (depthIndex >= 0) WithDepth(node, fields[depthIndex]);
            else if (elevationIndex >= 0) WithElevation(node, fields[elevationIndex]);

            if (radiusIndex >= 0) WithRadius(node, fields[radiusIndex]);
            if (stationIndex >= 0) WithStation(node, fields[stationIndex]);

            return node;
        }

        private static Node WithName(Node node, FieldDefinition nameField)
        {
            node.Name = (string)nameField.Value;
            return node;
        }

        private static Node WithDescription(Node node, FieldDefinition descriptionField)
        {
            node.Description = (string)descriptionField.Value;
            return node;
        }

        private static Node WithGeographic2D(Node node,
            FieldDefinition latitudeField,
            FieldDefinition longitudeField,
            Geodetics.IGeographic2DCrs inputCrs)
        {
            Latitude latitude = (Latitude)latitudeField.Value;
            if (!latitude.IsValid) throw new ArgumentException("Invalid latitude");
            Longitude longitude = (Longitude)longitudeField.Value;
            if (!longitude.IsValid) throw new ArgumentException("Invalid longitude");

            // The CRS check comes after the values are validated, so a bad latitude is reported
            // before a CRS of the wrong kind.
            if (inputCrs == null) throw new ArgumentException("Requries Geographic 2D CRS");

            Geographic2D input = new Geographic2D(latitude, longitude);
            node.Geographic2D = inputCrs.ToWorking(input);

            return node;
        }

        private static Node WithProjected2D(Node node,
            FieldDefinition eastingField,
            FieldDefinition northingField,
            Geodetics.IProjectedCrs inputCrs)
        {
            if (inputCrs == null)
                throw new ArgumentException("Requries Projected 2D CRS");

            Length easting = (Length)eastingField.Value;
            if (!easting.IsValid) throw new ArgumentException("Invalid easting");
            Length northing = (Length)northingField.Value;
            if (!northing.IsValid) throw new ArgumentException("Invalid northing");

            Projected2D input = new Projected2D(easting, northing);
            Geographic2D geographic2D = inputCrs.GridToGeo(input);
            // Grid coordinates are first turned into geographic ones on the input CRS, then cast
            // to its geographic interface to reach working coordinates; this cast throws if the
            // projected CRS does not also implement IGeographic2DCrs.
            node.Geographic2D = inputCrs.ToWorking(geographic2D);

            return node;
        }

        private static Node WithElevation(Node node, FieldDefinition elevationField)
        {
            node.Elevation = (Length)elevationField.Value;
            return node;
        }

        private static Node WithDepth(Node node, FieldDefinition depthField)
        {
            node.Depth = (Length)depthField.Value;
            return node;
        }

        private static Node WithRadius(Node node, FieldDefinition radiusField)
        {
            // The sign is dropped, so -50 and 50 both give a radius of 50.
            node.Radius = ((Length)radiusField.Value).Absolute();
            return node;
        }

        private static Node WithStation(Node node, FieldDefinition stationField)
        {
            node.ScaledStation = (Length)stationField.Value;
            return node;
        }
    }
}
