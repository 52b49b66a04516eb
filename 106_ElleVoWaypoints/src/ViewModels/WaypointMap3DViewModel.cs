/*
 * Puts a 3D model for one waypoint into a LayerControl and rebuilds it when the waypoint changes.
 * The model is built on a background task: a file model comes from the cache, otherwise a 2-foot
 * sphere in the symbol colour is used. The entity is then created and added on the dispatcher
 * captured in the constructor. A generation counter stamps each build, and disabling the waypoint
 * increments it, so a build started before a change is dropped when it reaches the dispatcher.
 * Dispose unsubscribes from the waypoint and removes the current entity.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;

    using Maps3D;
    using Maps3D.Lib3D;
    using Maps3D.Lib3D.Controls;
    using Maps3D.Lib3D.Models;
    using Maps3D.Models;

    using Common.Coordinates;
    using Common.Extensions;
    using Common.Units;

    using Geodetics;

    using Waypoints.Events;

    public class WaypointMap3DViewModel : IDisposable
    {
        /// <summary>
        /// The dispatcher of the constructing thread; all scene changes from background builds are
        /// invoked on it.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly Waypoint waypoint;
        /// <summary>
        /// Read with Volatile and incremented with Interlocked because build tasks compare it from
        /// other threads; only DisableWaypointInScene increments it.
        /// </summary>
        private int buildGeneration;

        public WaypointMap3DViewModel(LayerControl layer, Waypoint waypoint)
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;
            Layer = layer;
            this.waypoint = waypoint;
            AddWaypointToScene(layer, waypoint);
            waypoint.Changed += OnWaypointChanged;
        }
        public Guid Id => waypoint.Id;

        public LayerControl Layer { get; private set; }

        public ModelControl Map3DEntity { get; private set; }
        public void AddWaypointToScene(LayerControl layer, Waypoint waypointIn)
        {
            if (layer is null)
            {
                return;
            }
            // Inactive waypoints are not drawn.
            if(!waypointIn.Active)
            {
                return;
            }
            // Example: a build captures generation 3. If the waypoint changes before the
            // dispatcher callback runs, the counter becomes 4, the check at the start of the
            // callback fails and that stale model is discarded.
            int generation = Volatile.Read(ref buildGeneration);
            Task.Run(() =>
            {
                ModelLevels modelLevels = null;
                bool isFileModel = false;
                // A file model is used only when a visual exists and yields a file path; with no
                // visual or no file, the same 2-foot sphere in the symbol colour is built.
                if (waypointIn.Has3DVisual)
                {
                    string filespec = waypointIn.Visual3DObject?.GetFile();
                    if (filespec is not null)
                    {
                        modelLevels = Lib3DDataCache.LoadModel(filespec);
                        isFileModel = true;
                    }
                    else
                    {
                        modelLevels = ModelHelper.CreateSphereModel(Length.FromFeet(2), waypointIn.Graphics.SymbolConfig.Symbol.Color);
                    }
                }
                else
                {
                    modelLevels = ModelHelper.CreateSphereModel(Length.FromFeet(2), waypointIn.Graphics.SymbolConfig.Symbol.Color);
                }

                // A null model from either path means nothing is added to the scene.
                if (modelLevels is not null)
                {
                    // Invoke blocks the background task until the scene work has finished on the
                    // dispatcher thread.
                    dispatcher.Invoke(() =>
                    {
                        if (generation != Volatile.Read(ref buildGeneration))
                        {
                            return;
                        }
                        ModelControl model
                            = Map3DEntityFactory.Create(
                                waypointIn.Name,
                                modelLevels,
                                waypointIn.Projected2D,
                                waypointIn.Elevation,
                                Angle.FromDegrees(0),
                                layer.Map3D);

                        if (model is not null)
                        {
                            model.Object = waypointIn;
                            model.Id = waypointIn.Id;
                            // File models are placed by the waypoint's visual transform followed
                            // by a translation. Example: waypoint point (10, 20, 0) with offset
                            // (1, 0, 2) gives (11, 20, 2), which is then mapped into layer
                            // coordinates. Spheres rely on the position passed to the factory.
                            if(isFileModel)
                            {
                                Point3D p = waypointIn.Point3D;
                                Point3D o = waypointIn.Visual3DObject.Config.Offsets.Point3D;
                                Point3D p2 = new(p.X + o.X, p.Y + o.Y, p.Z + o.Z);
                                Transform3D t = waypointIn.Visual3DTransform3D(Geodesy.Instance.Working);
                                Point3D p3 = ModelHelper.Transform(layer, p2);
                                // A Transform3DGroup applies its children in order, so the visual
                                // transform acts before the translation.
                                Transform3DGroup g = new();
                                g.Children.Add(t);
                                g.Children.Add(new TranslateTransform3D(p3.X, p3.Y, p3.Z));
                                model.Transform = g;
                            }
                            ModelHelper.CreateBillboard(
                                model,
                                waypointIn.Name,
                                Brushes.White,
                                new Point3D(0, 0, 3),
                                true,
                                null,
                                "Arial",
                                13);
                            // Map3DEntity always points to the newest model; the previous one is
                            // removed by DisableWaypointInScene before a rebuild.
                            Map3DEntity = model;
                            model.Description = "Waypoint";
                            layer.AddEntity(model, true);
                            Layer = layer;
                        }
                    });
                }
            });
        }

        private void RemoveWaypointFromScene(Waypoint item)
        {
            if (item is null)
            {
                return;
            }

            // Unsubscribing first stops any further rebuilds from this waypoint.
            item.Changed -= OnWaypointChanged;

            if (Map3DEntity is not null)
            {
                Layer.RemoveEntity(Map3DEntity);
            }
        }

        private void DisableWaypointInScene(Waypoint item)
        {
            if (item is null)
            {
                return;
            }
            // Incrementing before the removal invalidates any build still in flight.
            Interlocked.Increment(ref buildGeneration);
            if (Map3DEntity is not null)
            {
                Layer.RemoveEntity(Map3DEntity);
            }
        }
        private void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            if(sender is Waypoint waypoint)
            {
                DisableWaypointInScene(waypoint);
                // An inactive waypoint is only removed, and it stays subscribed, so reactivating
                // it rebuilds the model.
                if(waypoint.Active)
                {
                    AddWaypointToScene(Layer, waypoint);
                }
            }
        }
        public void Dispose()
        {
            RemoveWaypointFromScene(waypoint);
        }
    }
}
