/*
 * Builds 3D map content and attaches each piece as a child data layer under a GroupLayer, and
 * later updates that content in place. The content is a model loaded from a file, a generated
 * sphere, a tube, or a guidance set made of cone, tube and cone. Each builder produces
 * level-of-detail ModelLevels, either loaded from a path or generated here. It wraps them in a
 * ModelControl3DX or TubeControl3DX bound to the parent map's MapControl and passes that control
 * to AddChildDataLayer. The update methods recover the control by casting DataLayer.MapData back
 * to the expected type and throw ArgumentException when it does not match. Every public method
 * except AddDataLayerAsync checks dispatcher access whenever Application.Current exists, so those
 * methods must run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.Models;
using ElleVo.Maps3DX.Other3DControls;
using ElleVo.Maps3DX.Tubes;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Color = System.Windows.Media.Color;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace ElleVo.Maps3DX.MapLayers
{
    public static class MapLayersHelper
    {
        //
        // Add a child data (Model) layer to a specified map layer
        //
        public static async Task<DataLayer> AddModelChildLayerAsync(this GroupLayer parentLayer,
                                                                    Guid id,
                                                                    string name,
                                                                    string modelPath,
                                                                    ModelPositioning modelPositioning,
                                                                    IMenuProvider menuProvider = null,
                                                                    DataLayerLabelInfo labelInfo = null)
        {
            // VerifyAccess throws InvalidOperationException off the UI thread. Running it before
            // the await means the continuation resumes on the UI context, where the control is
            // built.
            Application.Current?.Dispatcher.VerifyAccess();

            // A load failure propagates to the caller here. The waypoint and AddDataLayerAsync
            // paths replace some failures with a sphere instead.
            ModelLevels imageModels = await ModelLevelsGenerator.GenerateLevelsAsync(modelPath);
            var modelElement = new ModelControl3DX(parentLayer.Map.MapControl, imageModels, modelPositioning);

            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, modelElement, menuProvider, labelInfo);
            return childLayer;
        }

        // Add a child data (Model) layer to a specified map layer synchronously
        public static DataLayer AddModelChildLayer(this GroupLayer parentLayer,
                                                   Guid id,
                                                   string name,
                                                   string modelPath,
                                                   ModelPositioning modelPositioning,
                                                   IMenuProvider menuProvider = null,
                                                   DataLayerLabelInfo labelInfo = null,
                                                   Dictionary<Guid, (bool? visible, bool? enabled)> config = null)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // This is the blocking counterpart of the async load. Unlike the async overload, it
            // also forwards the per-layer config dictionary to AddChildDataLayer.
            ModelLevels imageModels = ModelLevelsGenerator.GenerateLevels(modelPath);
            var modelElement = new ModelControl3DX(parentLayer.Map.MapControl, imageModels, modelPositioning);

            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, modelElement, menuProvider, labelInfo, config);
            return childLayer;
        }

        //
        // Add a child data (Waypoint) layer to a specified map layer
        //
        public static async Task<DataLayer> AddWaypointChildLayerAsync(Guid id,
                                                                       GroupLayer parentLayer,
                                                                       string name,
                                                                       string modelPath,
                                                                       ModelPositioning modelPositioning,
                                                                       Color invalidModelFileSphereColor,
                                                                       IMenuProvider menuProvider = null)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // If the specified model is bad then it will error when parsed (like for example a zero-sized .obj).  Reset to sphere
            ModelLevels imageModels;
            // A null or empty path is not an error. It yields the 0.6-radius placeholder sphere in
            // the given colour.
            if (string.IsNullOrEmpty(modelPath))
            {
                imageModels = CreateSphereModel(0.6, invalidModelFileSphereColor);
            }
            else
            {
                try
                {
                    imageModels = await ModelLevelsGenerator.GenerateLevelsAsync(modelPath);
                }
                catch (Exception e) when (e.IsCommonMaps3DXException())
                {
                    // Only exceptions that IsCommonMaps3DXException accepts become a sphere. Any
                    // other exception still escapes to the caller.
                    imageModels = CreateSphereModel(0.6, invalidModelFileSphereColor);
                }
            }

            var modelElement = new ModelControl3DX(parentLayer.Map.MapControl, imageModels, modelPositioning);

            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, modelElement, menuProvider);
            return childLayer;
        }

        // Add a child data (Waypoint) layer to a specified map layer synchronously
        public static DataLayer AddSpherePointChildLayer(Guid id,
                                                         GroupLayer parentLayer,
                                                         string name,
                                                         ModelPositioning modelPositioning,
                                                         Color invalidModelFileSphereColor,
                                                         IMenuProvider menuProvider = null)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // No file is read on this path, so the layer always shows the 0.6-radius sphere.
            ModelLevels imageModels = CreateSphereModel(0.6, invalidModelFileSphereColor);

            var modelElement = new ModelControl3DX(parentLayer.Map.MapControl, imageModels, modelPositioning);

            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, modelElement, menuProvider);
            return childLayer;
        }

        /// <summary>
        /// Builds eight level-of-detail tiles of the same sphere, each finer than the last. Level n
        /// uses (n+1)*2 divisions top to bottom and twice that around: level 0 is 4×2 and level 7
        /// is 32×16. The size passed with each tile starts at the diameter and halves per level.
        /// For radius 0.6 the sizes run 1.2, 0.6, 0.3, and so on, down to 1.2/128 at level 7.
        /// </summary>
        private static ModelLevels CreateSphereModel(double radius, Color color)
        {
            var models = new List<ModelTile>();

            var material = new DiffuseMaterial { DiffuseColor = color.ToColor4() };
            double maxLevelSize = radius * 2;

            const int levelsCount = 8;
            for (int level = 0; level < levelsCount; level++)
            {
                int divisions = (level + 1) * 2;

                // Normals are generated, but texture coordinates and tangents are not. A flat
                // diffuse colour needs neither.
                var builder = new MeshBuilder(true, false, false);
                // Theta divisions are twice the phi divisions, keeping the facets roughly square
                // around the equator.
                builder.AddSphere(Vector3.Zero, radius, divisions * 2, divisions);
                var meshData = new MeshData(builder.ToMesh(), material);

                models.Add(new ModelTile(level, new List<MeshData> { meshData }, maxLevelSize));
                // Halving happens after the tile is added, so level 0 keeps the full diameter.
                maxLevelSize /= 2.0;
            }
            return new ModelLevels(models);
        }

        //
        // Add a data (Model or Sphere) layer to a specified map layer
        //
        public static async Task AddDataLayerAsync(this GroupLayer parentLayer,
                                                   IUniqueName uniqueName,
                                                   string modelPath,
                                                   Func<ModelPositioning> getModelPositioning,
                                                   Action onDataLayerCreating,
                                                   Action<DataLayer> onDataLayerCreated,
                                                   Color invalidModelFileSphereColor,
                                                   double sphereRadius = 0.6,
                                                   IMenuProvider menuProvider = null)
        {
            // If the specified model is bad then it will error when parsed (like for example a zero-sized .obj).  Reset to sphere
            ModelLevels modelLevels;
            // This is the only builder whose placeholder sphere radius can be set by the caller.
            // The others hard-code 0.6.
            if (string.IsNullOrEmpty(modelPath))
            {
                modelLevels = CreateSphereModel(sphereRadius, invalidModelFileSphereColor);
            }
            else
            {
                try
                {
                    modelLevels = await ModelLevelsGenerator.GenerateLevelsAsync(modelPath);
                }
                catch (Exception e) when (e.IsCommonMaps3DXException())
                {
                    modelLevels = CreateSphereModel(sphereRadius, invalidModelFileSphereColor);
                }
            }

            // Nothing here verifies the calling thread, and the await above may resume elsewhere.
            // Control creation and layer insertion are therefore sent to the map control's
            // dispatcher.
            parentLayer.Map.MapControl.Dispatcher.InvokeWithoutBlocking(() =>
                                                                        {
                                                                            // Positioning is requested only now, after loading,
                                                                            // so it reflects the state at creation rather than
                                                                            // at the start of the load.
                                                                            var model = new ModelControl3DX(parentLayer.Map.MapControl, modelLevels, getModelPositioning());
                                                                            // The caller hears of the layer before it is
                                                                            // inserted, and the created callback then receives
                                                                            // the inserted layer.
                                                                            onDataLayerCreating();
                                                                            DataLayer newDataLayer = parentLayer.AddChildDataLayer(uniqueName.Id, uniqueName.Name, model, menuProvider);
                                                                            onDataLayerCreated(newDataLayer);
                                                                        });
        }

        //
        // Locate the data (Model) layer's model and update it
        //
        public static void UpdateModelPositioning(this DataLayer modelLayer, ModelPositioning modelPositioning)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // A null layer is silently ignored. A non-null layer without a model control throws
            // below.
            if (modelLayer == null)
            {
                return;
            }

            var model3DX = modelLayer.MapData as ModelControl3DX;
            if (model3DX == null)
            {
                throw new ArgumentException("DataLayer does not contain a Model Control");
            }

            // Invalid positioning is dropped, and the model keeps its previous placement.
            if (modelPositioning.IsValid())
            {
                model3DX.ModelPositioning = modelPositioning;
            }
        }

        //
        // Locate the data (Model) layer's model and update it
        //
        public static void UpdateModelColorOverride(DataLayer modelLayer, Color? colorOverride)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // A guidance layer fails this cast because its MapData is a CompositeLodControl, so
            // only single-model layers can be recoloured.
            var model3DX = modelLayer.MapData as ModelControl3DX;
            if (model3DX == null)
            {
                throw new ArgumentException("DataLayer does not contain a Model Control");
            }

            model3DX.MaterialColorOverride = colorOverride;
        }

        //
        // Adds a tube layer
        //
        public static DataLayer AddTubeLayer(this GroupLayer parentLayer,
                                             Guid id,
                                             string name,
                                             IEnumerable<Point3D> path,
                                             double diameter,
                                             Color color,
                                             IMenuProvider menuProvider = null,
                                             DataLayerLabelInfo labelInfo = null,
                                             Dictionary<Guid, (bool? visible, bool? enabled)> config = null)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // The path is handed to the tube control as given, and the layer's config dictionary
            // is forwarded like the synchronous model builder's.
            var tubeElement = new TubeControl3DX(parentLayer.Map.MapControl, path, diameter, color);

            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, tubeElement, menuProvider, labelInfo, config);
            return childLayer;
        }

        public static void UpdateTubeAttributes(this DataLayer modelLayer, IEnumerable<Point3D> newPath, double newDiameter, Color newColor)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // Only plain tube layers pass this cast. A guidance composite's tube must be moved
            // through UpdateGuidancePositioning.
            var tube3DX = modelLayer.MapData as TubeControl3DX;
            if (tube3DX == null)
            {
                throw new ArgumentException("DataLayer does not contain a TubeControl3DX Control");
            }

            tube3DX.Color = newColor;
            tube3DX.SetNewPathAndDiameter(newPath, newDiameter);
        }

        //
        // Adds a guidance layer (tube + cones)
        //
        public static DataLayer AddGuidanceChildLayerAsync(Guid id,
                                                           GroupLayer parentLayer,
                                                           string name,
                                                           Point3D startPoint,
                                                           Point3D endPoint,
                                                           double diameter,
                                                           Color color,
                                                           IMenuProvider menuProvider = null,
                                                           DataLayerLabelInfo labelInfo = null)
        {
            // Set-up some valid (0, 0, 0) to (0, 0, 1) points if they are invalid (ie NaN).
            if (!startPoint.IsValid() || !endPoint.IsValid())
            {
                // Invalid points are replaced by a one-unit segment along Z, giving the cone maths
                // a non-zero distance. UpdateGuidancePositioning does no such replacement.
                startPoint = new Point3D(0.0, 0.0, 0.0);
                endPoint = new Point3D(0.0, 0.0, 1.0);
            }

            Application.Current?.Dispatcher.VerifyAccess();

            // Cones are twice as tall as the tube is wide. For example, a diameter of 0.5 gives a
            // cone height of 1.0.
            double cone1and3Height = GetGuidanceConeHeightFromTubeDiameter(diameter);

            // The arguments are swapped here, so cone 1's base lies one cone height from
            // startPoint toward endPoint, and its direction runs from endPoint to startPoint. For
            // start (0,0,0), end (0,0,10) and height 1: base (0,0,1), direction (0,0,-1), heading
            // 90, pitch -90.
            CalculateGuidanceConePositioning(endPoint, startPoint, cone1and3Height, out Point3D cone1Position, out double cone1Heading, out double cone1Pitch);

            // In the same example, cone 3's base is (0,0,9) with direction (0,0,1), heading 90 and
            // pitch 90.
            CalculateGuidanceConePositioning(startPoint, endPoint, cone1and3Height, out Point3D cone3Position, out double cone3Heading, out double cone3Pitch);

            //
            // Cone 1 - cone at start point (pointing towards the end point)
            //

            var cone1ModelPositioning = new ModelPositioning(cone1Position, new Point3D(0.0, 0.0, 0.0), 1.0, cone1Heading, cone1Pitch);

            // Each cone gets its own generated ModelLevels. The tube diameter is passed as the
            // cone's base radius.
            var cone1ModelElement = new ModelControl3DX(parentLayer.Map.MapControl, CreateConeModel(diameter, cone1and3Height, color), cone1ModelPositioning);

            //
            // Tube - goes between start point and end point (technically down the center of the two cones - ie each end of the tube is cone3Position and cone1Position)
            //

            var tube3DX = new TubeControl3DX(parentLayer.Map.MapControl, new Point3D[]
                                                                         {
                                                                             cone1Position, cone3Position
                                                                         }, diameter, color);

            //
            // Cone 3 - cone at end point (pointing towards the strt point)
            //

            var cone3ModelPositioning = new ModelPositioning(cone3Position, new Point3D(0.0, 0.0, 0.0), 1.0, cone3Heading, cone3Pitch);

            var cone3ModelElement = new ModelControl3DX(parentLayer.Map.MapControl, CreateConeModel(diameter, cone1and3Height, color), cone3ModelPositioning);


            //
            // Add them as a composite LOD
            //
            var layer3DXs = new CompositeLodControl(new IFloatingOriginScaleControl[] { cone1ModelElement, tube3DX, cone3ModelElement });

            // The children go in the fixed order cone, tube, cone. UpdateGuidancePositioning finds
            // them by these indices and requires exactly three.
            DataLayer childLayer = parentLayer.AddChildDataLayer(id, name, layer3DXs, menuProvider, labelInfo);
            return childLayer;
        }

        /// <summary>
        /// Builds six level-of-detail cones whose base polygons have 3, 4, 6, 8, 12 and 16 sides.
        /// In each mesh, vertex 0 is the base centre at the origin and vertex 1 is the tip at (0,
        /// height, 0). Vertices 2 through sides+1 lie on a circle of the given radius in the XZ
        /// plane. The size passed with each tile starts at twice the radius and halves per level.
        /// </summary>
        private static ModelLevels CreateConeModel(double radius, double height, Color color)
        {
            var models = new List<ModelTile>();

            var material = new DiffuseMaterial { DiffuseColor = color.ToColor4() };
            double maxLevelSize = radius * 2;

            const int pyramidLevelsCount = 6;
            // This array must hold at least pyramidLevelsCount entries, since the loop indexes it
            // by level.
            int[] pyramidLevels = { 3, 4, 6, 8, 12, 16 };
            for (int level = 0; level < pyramidLevelsCount; level++)
            {
                var mesh = new MeshGeometry3D
                {
                    Positions = new Vector3Collection(),
                    TriangleIndices = new IntCollection()
                };

                mesh.Positions.Add(new Vector3(0, 0, 0));
                mesh.Positions.Add(new Vector3(0, (float)height, 0));

                int sides = pyramidLevels[level];
                for (int i = 0; i < sides; i++)
                {
                    var theta = i * (Math.PI * 2 / sides);
                    // Vertex i sits at angle i·2π/sides. With sides = 4, the vertices land at 0°,
                    // 90°, 180° and 270°.
                    mesh.Positions.Add(new Vector3((float)(radius * Math.Cos(theta)), 0, (float)(radius * Math.Sin(theta))));
                }
                for (int i = 0; i < sides; i++)
                {
                    // Each side adds a base triangle (centre, next, current) and a side triangle
                    // (tip, current, next). With sides = 4 that gives 6 positions and 8 triangles.
                    mesh.TriangleIndices.Add(0);
                    // The modulo wraps the last side back to vertex 2, closing the ring. With
                    // sides = 3 and i = 2, 2 + 0 gives 2.
                    mesh.TriangleIndices.Add(2 + (i + 1) % (sides));
                    mesh.TriangleIndices.Add(2 + i);

                    // XNA has the wrong winding order on the top... need to swap
                    mesh.TriangleIndices.Add(1);
                    mesh.TriangleIndices.Add(2 + i);
                    mesh.TriangleIndices.Add(2 + (i + 1) % (sides));
                }

                // Normals are computed only after every triangle has been added, so they cover the
                // whole mesh.
                mesh.UpdateMeshNormals();

                var meshData = new MeshData(mesh, material);

                models.Add(new ModelTile(level, new List<MeshData> { meshData }, maxLevelSize));
                maxLevelSize /= 2.0;
            }
            return new ModelLevels(models);
        }

        //
        // A cone is drawn with it's base in the XZ plane and a tip at (0, Y, 0).
        // To draw a 'guidance' bit between two points we need to calc a position and orientation
        //
        private static bool CalculateGuidanceConePositioning(Point3D startPoint, Point3D endPoint, double coneHeight, out Point3D coneBasePoint, out double coneHeading, out double conePitch)
        {
            // The first argument is the far end of the segment, and the base is measured back from
            // endPoint toward it.
            double pointsDistance = Maps3DXDataUtilities.DistanceTo(startPoint, endPoint);

            // A zero or NaN distance leaves the base at endPoint with zero heading and pitch, and
            // returns false. Both callers discard the result, so a cone is still placed.
            if (double.IsNaN(pointsDistance) || (pointsDistance == 0))
            {
                coneBasePoint = endPoint;
                coneHeading = 0.0;
                conePitch = 0.0;
                return false;
            }

            // When the segment is no longer than the cone, the base moves to the far point. Across
            // the two calls, the cones then swap ends, and the tube runs from endPoint to
            // startPoint.
            if (pointsDistance <= coneHeight)
            {
                coneBasePoint = startPoint;
            }
            else
            {
                // This weighted average equals endPoint + (coneHeight/distance)·(startPoint −
                // endPoint). With distance 10 and height 2, the base lies 80% of the way from
                // startPoint to endPoint.
                coneBasePoint = new Point3D(((coneHeight * startPoint.X) + ((pointsDistance - coneHeight) * endPoint.X)) / pointsDistance,
                                            ((coneHeight * startPoint.Y) + ((pointsDistance - coneHeight) * endPoint.Y)) / pointsDistance,
                                            ((coneHeight * startPoint.Z) + ((pointsDistance - coneHeight) * endPoint.Z)) / pointsDistance);
            }

            // Dividing by the distance gives a unit vector, so its Z component is a valid argument
            // for Asin.
            Vector3D normalizedVector = (endPoint - startPoint) / pointsDistance;

            // Theta is the azimuth in the XY plane measured from +X, and phi is the elevation
            // above that plane, from -90° to 90°.
            double theta = Math.Atan2(normalizedVector.Y, normalizedVector.X);
            double phi = Math.Asin(normalizedVector.Z);

            // The heading converts that azimuth to degrees measured from +Y. A direction along +Y
            // gives heading 0, and one along +X gives heading 90.
            coneHeading = 90.0 - (theta * 180 / Math.PI);
            conePitch = phi * 180 / Math.PI;

            return true;
        }

        // Update the guidance data (composite tube/cone) layers
        public static void UpdateGuidancePositioning(DataLayer guidanceLayer, Point3D startPoint, Point3D endPoint, DataLayerLabelInfo labelInfo = null)
        {
            Application.Current?.Dispatcher.VerifyAccess();

            // The guidance layer should contain a Composite of Model + Tube + Model
            var layer3DXs = guidanceLayer.MapData as CompositeLodControl;
            // The layer must hold exactly the three children AddGuidanceChildLayerAsync builds, in
            // that order. Anything else, including a null MapData, falls through to the exception.
            if (layer3DXs != null && layer3DXs.Children.Count == 3)
            {
                var cone1ModelElement = layer3DXs.Children[0] as ModelControl3DX;
                if (cone1ModelElement != null)
                {
                    var tube3DX = layer3DXs.Children[1] as TubeControl3DX;
                    if (tube3DX != null)
                    {
                        var cone3ModelElement = layer3DXs.Children[2] as ModelControl3DX;
                        if (cone3ModelElement != null)
                        {
                            // Cone height is recomputed from the tube's current diameter, which
                            // these updates never change, so the cones keep their size.
                            double cone1and3Height = GetGuidanceConeHeightFromTubeDiameter(tube3DX.Diameter);

                            //
                            // Calc the new positionings
                            //

                            CalculateGuidanceConePositioning(endPoint, startPoint, cone1and3Height, out Point3D cone1Position, out double cone1Heading, out double cone1Pitch);
                            CalculateGuidanceConePositioning(startPoint, endPoint, cone1and3Height, out Point3D cone3Position, out double cone3Heading, out double cone3Pitch);

                            //
                            // Update the composite layers
                            //

                            cone1ModelElement.ModelPositioning = new ModelPositioning(cone1Position, new Point3D(0.0, 0.0, 0.0), 1.0, cone1Heading, cone1Pitch);
                            // The tube is rebuilt between the two new cone bases, keeping its
                            // existing diameter.
                            tube3DX.SetNewPathAndDiameter(new Point3D[]
                                                          {
                                                              cone1Position, cone3Position
                                                          }, tube3DX.Diameter);
                            cone3ModelElement.ModelPositioning = new ModelPositioning(cone3Position, new Point3D(0.0, 0.0, 0.0), 1.0, cone3Heading, cone3Pitch);

                            // A null labelInfo leaves the current label unchanged.
                            if (labelInfo != null)
                            {
                                guidanceLayer.LabelInfo = labelInfo;
                            }

                            return;
                        }
                    }
                }
            }
            throw new ArgumentException("DataLayer does not contain a guidance Control");
        }

        private static double GetGuidanceConeHeightFromTubeDiameter(double tubeDiameter)
        {
            return tubeDiameter * 2.0;
        }

        private static string GetGuidanceLayerLabelText(Point3D fromPoint, Point3D toPoint)
        {
            // Formats the distance with up to two decimals, so 3.14159 becomes "3.14" and 2.0
            // becomes "2".
            return Maps3DXDataUtilities.DistanceTo(fromPoint, toPoint).ToString("0.##");
        }
    }
}
