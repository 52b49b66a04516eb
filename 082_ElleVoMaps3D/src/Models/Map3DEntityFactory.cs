/*
 * Builds map entities: a model control placed by projected position, elevation and heading; a
 * terrain control translated to its origin relative to the map's project centre; and a layer whose
 * type is chosen by the simple and label flags. TerrainEventArgs carries a TerrainControl to event
 * handlers.
 */
using System;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Elevation;
using ElleVo.Maps3D.Lib3D.Models;

namespace ElleVo.Maps3D.Models
{
    public class TerrainEventArgs : EventArgs
    {
        public TerrainEventArgs(TerrainControl control)
        {
            TerrainControl = control;
        }

        public TerrainControl TerrainControl { get; set; }
    }

    public class Map3DEntityFactory
    {
        public static ModelControl Create(string name, ModelLevels modelLevels, Projected2D projected2D, Length elevation, Angle heading, Map3D map3D)
        {
            var model = new ModelControl(name, modelLevels, map3D)
            {
                Projected2D = projected2D,
                Elevation = elevation,
                Heading = heading
            };

            return model;
        }

        public static TerrainControl Create(string name, Terrain terrain, Map3D map3D, IVerticalCrs verticalCrs)
        {
            var terrainControl = new TerrainControl(name, terrain, map3D, verticalCrs);
            // The terrain origin is transformed by the map's ProjectCenter and used as the
            // translation, so the terrain is placed relative to that centre.
            Point3D userOrigin3D = map3D.ProjectCenter.Transform(terrainControl.Origin);
            terrainControl.Transform = new TranslateTransform3D(userOrigin3D.ToVector3D());
            terrainControl.Projected2D = terrainControl.Origin.ToProjected2D();

            return terrainControl;
        }

        public static LayerControl Create(string name, Map3D map3D, bool simple = false, bool notLabel=false)
        {
            // A simple layer with labels becomes a SimpleLayerControl, and a simple layer without
            // labels becomes a SimpleLayerControlNoLabel. When simple is false, notLabel is
            // ignored and a plain LayerControl is returned.
            if (simple && !notLabel)
                return new SimpleLayerControl(name, map3D);
            else if (simple && notLabel)
                return new SimpleLayerControlNoLabel(name, map3D);

            return new LayerControl(name, map3D);
        }
    }
}
