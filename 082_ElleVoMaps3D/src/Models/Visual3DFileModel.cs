/*
 * Loads a 3D model from a file on a background task and puts it into a map layer as a followable
 * vehicle model. If no model comes from the file, it uses DefaultModel or a two-foot sphere in a
 * random color. Creating and adding the model happen on the constructing thread's dispatcher.
 * Position updates and labels go to that vehicle model; labels requested before it exists are
 * queued and run once it is created. Dispose removes the model and clears the layer, which the
 * load checks before adding.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using Caliburn.Micro;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace ElleVo.Maps3D.Models
{
    public class Visual3DFileModel : IDisposable
    {
        /// <summary>
        /// Captured in the constructor, so the model is built and added on the thread that created
        /// this object.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private LayerControl layer;
        private Vehicle3DModel modelControl;
        /// <summary>
        /// Chained delegate holding every label requested before loading finished; it is run once
        /// and then cleared.
        /// </summary>
        private System.Action pendingLabel;

        public Visual3DFileModel(LayerControl layer, string visual3DFileModel, string name = null)
        {
            Visual3DFileName = visual3DFileModel;
            this.layer = layer;

            dispatcher = Dispatcher.CurrentDispatcher;
            Name = name ?? visual3DFileModel;
            // Loading starts here, so the background task reads DefaultModel and OnLoadedCallback
            // whenever it reaches them.
            LoadModel(visual3DFileModel);
        }

        public string Visual3DFileName { get; private set; }
        public string Name { get; private set; }

        public ModelLevels DefaultModel { get; set; }
        public Rect3D Bounds { get; set; }
        public System.Action OnLoadedCallback { get; set; }

        private void LoadModel(string visual3DFileModel)
        {
            Task.Run(() =>
            {
                try
                {
                    ModelLevels modelLevels = null;

                    // An empty or nonexistent path skips the cache and falls through to the
                    // fallback model.
                    if (!string.IsNullOrEmpty(visual3DFileModel))
                    {
                        if (File.Exists(visual3DFileModel))
                        {
                            modelLevels = Lib3DDataCache.LoadModel(visual3DFileModel, 1.0);
                        }
                    }


                    if (modelLevels == null)
                    {
                        modelLevels = DefaultModel ?? ModelHelper.CreateSphereModel(Length.FromFeet(2), ModelHelper.GetRandomColor());
                    }

                    // Invoke blocks the worker until this block finishes. OnLoadedCallback runs
                    // even when the layer was cleared.
                    dispatcher.Invoke(() =>
                    {
                        // If we've already tried to remove this model, lets not add it
                        // back into the scene
                        if (layer != null)
                        {
                            modelControl = new Vehicle3DModel(layer, Name, modelLevels)
                            {
                                IsFollowable = true,
                                Id = Guid.NewGuid()
                            };

                            layer.Map3D.Add(layer, modelControl);

                            Bounds = modelControl.Bounds;

                            // Labels requested before the model existed are added now.
                            pendingLabel?.Invoke();
                            pendingLabel = null;
                        }

                        if (OnLoadedCallback != null)
                        {
                            OnLoadedCallback();
                        }
                    });
                }
                catch (Exception exception)
                {
                    // Exceptions from loading, or rethrown by Invoke from the dispatched block,
                    // are only traced; no callback follows.
                    Trace.WriteLine($"Failed to load model {visual3DFileModel}. {exception.GetBaseException().Message}");
                }
            });
        }

        public void Update(Projected2D projected2D, Length elevation, Angle bearing, Angle? pitch = null, Angle? roll = null)
        {
            // Does nothing until loading has created the model; missing pitch or roll become
            // Angle.Empty.
            modelControl?.UpdateModel(projected2D, elevation, bearing, pitch ?? Angle.Empty, roll ?? Angle.Empty);
        }

        private void RemoveModel()
        {
            if (modelControl != null)
            {
                // Runs on the application's dispatcher at background priority, not on the captured
                // one.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    layer.Map3D.Remove(modelControl);
                }, DispatcherPriority.Background);
            }
        }

        public Visual3DFileModel WithLabel(string text, Point3D position, int fontSize = 8)
        {
            // The lambda reads the modelControl field when it runs, so a queued label gets the
            // model created later.
            System.Action addLabel = () => ModelHelper.CreateBillboard(modelControl, text,
                Brushes.White,
                position,
                false,
                null,
                "Tahoma",
                fontSize);

            if (modelControl != null)
            {
                addLabel();
            }
            else
            {
                pendingLabel += addLabel;
            }

            // Returns this so label calls can be chained after construction.
            return this;
        }

        public void Dispose()
        {
            RemoveModel();
            layer = null;
        }
    }
}
