/*
 * Keeps a crane's body, boom and sheave-to-hook lines on a Maps3D layer and moves them as the
 * crane reports changes. The constructor captures the current dispatcher, starts loading the body
 * and boom models from their files in the background, builds one tube per sheave and subscribes to
 * the crane's state and config events. A model becomes visible and usable only after its
 * background load finishes and the continuation adds it to the map. State changes are throttled to
 * at most one posted Update per interval. A config change reloads a model only when its file path
 * changed, but always rebuilds the tubes.
 */
namespace ElleVo.Cranes.ViewModels;

using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;

using ElleVo.Cranes.Models;

using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;

using ElleVo.Common.Time;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

using System.Windows.Media.Media3D;
using System.Collections.Generic;

/// <summary>
///  This class manages the layer in Maps3D for a crane/boom
/// </summary>
internal class CraneMap3DLayer : IDisposable
{
    /// <summary>
    /// Minimum spacing between Updates posted from state changes, one second here.
    /// </summary>
    static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(1000);

    private readonly Crane crane;
    private readonly LayerControl layer;
    private readonly Dispatcher dispatcher;
    private Vehicle3DModel? craneModel;
    /// <summary>
    /// Path the current body model was loaded from, which OnConfigChanged compares against the
    /// crane's current path.
    /// </summary>
    private string? craneModelFile;
    private Vehicle3DModel? craneBoomModel;
    private string? craneBoomModelFile;
    /// <summary>
    /// One tube per sheave, each with its sheave as Object so Update can find the points to redraw.
    /// </summary>
    private readonly List<TubeControl> lineModels;
    /// <summary>
    /// Time of the last posted Update; null until the first state change, which therefore always
    /// posts.
    /// </summary>
    private TimeSpan? lastUpdateTime;

    public CraneMap3DLayer(Crane crane, LayerControl layer)
    {
        if (crane == null)
        {
            throw new ArgumentNullException(nameof(crane));
        }

        // Update is later posted to this dispatcher, so the layer should be created on the thread
        // that owns the map.
        dispatcher = Dispatcher.CurrentDispatcher;

        this.layer = layer;
        this.crane = crane;

        lineModels = new List<TubeControl>();

        LoadCraneModel();
        LoadBoomModel();
        LoadLineModels();

        crane.StateChanged += OnStateChanged;
        crane.ConfigChanged += this.OnConfigChanged;
    }

    /// <summary>
    /// Does nothing for an empty path or a missing file. The file is read on the thread pool, and
    /// the continuation runs on the creating thread's synchronization context, which
    /// FromCurrentSynchronizationContext requires to exist.
    /// </summary>
    private void LoadCraneModel()
    {
        string filePath = crane.BodyVisual.Model3DFile;
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        if (File.Exists(filePath))
        {
            Task.Run(() => { return Lib3DDataCache.LoadModel(filePath); })
                .ContinueWith(t =>
                {
                    Vehicle3DModel model = new Vehicle3DModel(layer, crane.Name, t.Result);
                    if (model != null)
                    {
                        model.Object = crane;
                        model.Id = crane.Id;
                        model.Description = crane.Description;
                        layer.Map3D.Add(layer, model);
                        // The model and its path are stored only after it is on the map, so Update
                        // skips it until then.
                        craneModel = model;
                        craneModelFile = filePath;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
                );
        }
    }

    /// <summary>
    /// Same flow as LoadCraneModel, but for the boom's own model file and identity.
    /// </summary>
    private void LoadBoomModel()
    {
        string filePath = crane.CraneBoom.BodyVisual.Model3DFile;
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        if (File.Exists(filePath))
        {
            Task.Run(() => { return Lib3DDataCache.LoadModel(filePath); })
                .ContinueWith(t =>
                {
                    Vehicle3DModel model = new Vehicle3DModel(layer, crane.CraneBoom.Name, t.Result);
                    if (model != null)
                    {
                        model.Object = crane.CraneBoom;
                        model.Id = crane.CraneBoom.Id;
                        model.Description = crane.CraneBoom.Description;
                        layer.Map3D.Add(layer, model);
                        craneBoomModel = model;
                        craneBoomModelFile = filePath;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()
                );
        }
    }

    /// <summary>
    /// Draws a red tube one foot across from each sheave down to its hook. An exception ends the
    /// loop, and tubes added before it stay on the map and in the list.
    /// </summary>
    private void LoadLineModels()
    {
        try
        {
            foreach (var sheave in crane.CraneBoom.CraneSheaves)
            {
                // line models are removed on configChanged event
                var diameter = Length.FromFeet(1);

                Point3DCollection points = new Point3DCollection(2)
                {
                    sheave.Geographic2D.ToPoint3D(sheave.Elevation),
                    sheave.CraneHook.Geographic2D.ToPoint3D(sheave.CraneHook.Elevation)
                };

                DiffuseMaterial m = new DiffuseMaterial(System.Windows.Media.Brushes.Red);

                var tc = ModelHelper.CreateTube(layer, sheave.Name, points, diameter, m);
                tc.Id = sheave.Id;

                // The tube is listed before it is added to the map, so UnloadLineModels always
                // removes it.
                this.lineModels.Add(tc);
                tc.Object = sheave;
                tc.Description = sheave.Name;

                layer.Map3D.Add(layer, tc);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Takes every tube off the map and empties the list, so the next LoadLineModels starts from
    /// nothing.
    /// </summary>
    private void UnloadLineModels()
    {
        foreach (var tc in this.lineModels)
        {
            layer.Map3D.Remove(tc);
        }

        this.lineModels.Clear();
    }

    private void UnloadCraneModel()
    {
        if (craneModel != null)
        {
            layer.Map3D.Remove(craneModel);
            craneModel = null;
        }

        // Clearing the path makes the next OnConfigChanged comparison treat the body as not
        // loaded.
        craneModelFile = null;
    }

    private void UnloadBoomModel()
    {
        if (craneBoomModel != null)
        {
            layer.Map3D.Remove(craneBoomModel);
            craneBoomModel = null;
        }

        craneBoomModelFile = null;
    }

    /// <summary>
    /// For example, if the body path changes from a.obj to b.obj, the old model is removed and
    /// b.obj is loaded, while an unchanged boom path keeps its model. The tubes are rebuilt every
    /// time because sheaves may have been added, removed or renamed.
    /// </summary>
    private void OnConfigChanged(object? sender, EventArgs e)
    {
        layer.DisplayName = crane.Name;

        if (craneModelFile != crane.BodyVisual.Model3DFile)
        {
            UnloadCraneModel();
            LoadCraneModel();
        }

        if (craneBoomModelFile != crane.CraneBoom.BodyVisual.Model3DFile)
        {
            UnloadBoomModel();
            LoadBoomModel();
        }

        UnloadLineModels();
        LoadLineModels();
    }

    /// <summary>
    /// With changes at 0 ms, 400 ms and 1000 ms, Updates post at 0 and 1000. The change at 400 ms
    /// is only shown by the next Update.
    /// </summary>
    private void OnStateChanged(object? sender, EventArgs e)
    {
        var now = TimeController.SystemNow;

        if ((lastUpdateTime.HasValue && now - lastUpdateTime.Value >= UpdateInterval) || !lastUpdateTime.HasValue)
        {
            lastUpdateTime = now;
            // BeginInvoke queues the Update without waiting, so the event raiser's thread is not
            // held up.
            dispatcher.BeginInvoke(() => { this.Update(); });
        }
    }

    public void Update()
    {
        // The field is read once into a local so a reload that swaps the field cannot change the
        // model between the null check and the call.
        Vehicle3DModel? model = craneModel;

        if (model != null)
        {
            Projected2D rotationPoint = crane.RotationPointPosition.Projected2D;
            Length elevation = crane.Elevation;

            // If either the rotation point or the elevation is invalid, the model keeps its last
            // pose.
            if (rotationPoint.IsValid && elevation.IsValid)
            {
                Point3D position = new Point3D(rotationPoint.Easting.Projected2DValue, rotationPoint.Northing.Projected2DValue, elevation.ElevationValue);

                model.UpdateModel(position, crane.GridHeading, crane.Pitch, crane.Roll, new Engineering3D(), null);
            }
        }

        model = craneBoomModel;

        if (model != null)
        {
            Projected2D boomPoint = crane.CraneBoom.Projected2D;
            Length elevation = crane.CraneBoom.Elevation;

            if (boomPoint.IsValid && elevation.IsValid)
            {
                Point3D position = new Point3D(boomPoint.Easting.Projected2DValue, boomPoint.Northing.Projected2DValue, elevation.ElevationValue);

                // The boom uses its own position, heading, pitch and roll instead of the body's.
                model.UpdateModel(position, crane.CraneBoom.GridHeading, crane.CraneBoom.Pitch, crane.CraneBoom.Roll, new Engineering3D(), null);
            }
        }

        foreach (var tc in lineModels)
        {
            // Each tube's endpoints are recomputed from its sheave and hook, so the line follows
            // the hook as it moves.
            if (tc.Object is CraneSheave sheave)
            {
                var points = new Point3DCollection
                {
                    sheave.Geographic2D.ToPoint3D(sheave.Elevation),
                    sheave.CraneHook.Geographic2D.ToPoint3D(sheave.CraneHook.Elevation)
                };

                tc.Path = points;
            }
        }
    }

    /// <summary>
    /// Only unsubscribes from the crane's events; the models stay where they were added.
    /// </summary>
    public void Dispose()
    {
        crane.StateChanged -= OnStateChanged;
        crane.ConfigChanged -= this.OnConfigChanged;
    }
}
