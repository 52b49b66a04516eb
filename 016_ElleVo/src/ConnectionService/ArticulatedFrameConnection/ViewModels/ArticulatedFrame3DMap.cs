/*
 * Mirrors an articulated frame and its rigid frames as 3D models on a LayerControl.
 * ArticulatedFrame3DMap keeps one FrameMap3DViewModel for each Frame and matches them by Id. It
 * rebuilds that set when the configuration changes and tells each view model to reposition when
 * the state changes, handling both events on the thread that built the map. Each
 * FrameMap3DViewModel loads its model file on a pool thread, then creates and places the model
 * control on its dispatcher, and Update only moves the model after that. Update builds the
 * rotation from the X, Y and Z angles, adds meridian convergence to Z, and keeps one sphere per
 * reference point in a level attached to the model.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using ElleVo.MathEx;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    internal class ArticulatedFrame3DMap : IDisposable
    {
        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);

        private readonly LayerControl layer;
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// One view model per Frame currently shown, matched to frames by Frame.Id in
        /// HandleConfigChanged; read and changed only through the dispatcher callbacks and Dispose.
        /// </summary>
        private readonly List<FrameMap3DViewModel> frameMap3DViewModels = new List<FrameMap3DViewModel>();

        public ArticulatedFrame3DMap(LayerControl layer, ArticulatedFrame articulatedFrame)
        {
            this.layer = layer ?? throw new ArgumentNullException("layer");
            ArticulatedFrame = articulatedFrame ?? throw new ArgumentNullException("articulatedFrame");

            // Captures the constructing thread's dispatcher; both event handlers queue their work
            // onto it, so the view-model list is changed on this thread and not on the thread
            // raising the event.
            dispatcher = Dispatcher.CurrentDispatcher;

            // Builds the initial set before subscribing, so frames that exist now are shown even
            // if no config event ever fires.
            HandleConfigChanged();

            articulatedFrame.ConfigChanged += OnConfigChanged;
            articulatedFrame.StateChanged += OnStateChanged;
        }

        public ArticulatedFrame ArticulatedFrame { get; }

        public Guid Id => ArticulatedFrame.Id;

        private void OnConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(HandleConfigChanged);
        }

        private void HandleConfigChanged()
        {
            try
            {
                layer.DisplayName = ArticulatedFrame.Name;

                // Pairs each configured frame with its view model by Id, with null on the
                // unmatched side; the pairs are copied to a list first because the loop adds to
                // and removes from frameMap3DViewModels. Example: frames A, B and view models for
                // B, C give A created, B rebuilt, C disposed.
                foreach (var (i, o) in ArticulatedFrame.Frames.FullOuterJoin(frameMap3DViewModels,
                    (Frame i, FrameMap3DViewModel o) => i.Id == o.Frame.Id).ToList())
                {
                    switch (i)
                    {
                        // A view model whose frame is no longer configured.
                        case null:
                            // triggers a 3D remove op.
                            frameMap3DViewModels.Remove(o);
                            o.Dispose();
                            break;

                        // A new frame with no view model yet.
                        case not null when o == null:
                            frameMap3DViewModels.Add(
                                new FrameMap3DViewModel(layer, i, ArticulatedFrame.Config.RealTimeConfig.RotationSequence));
                            break;

                        // A matched frame is always rebuilt, so a changed model file or rotation
                        // sequence takes effect.
                        case not null:
                            frameMap3DViewModels.Remove(o);
                            o.Dispose();
                            frameMap3DViewModels.Add(new FrameMap3DViewModel(layer, i, 
                                ArticulatedFrame.Config.RealTimeConfig.RotationSequence));
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // sink
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(HandleStateChanged);
        }

        private void HandleStateChanged()
        {
            try
            {
                // Each view model reads its own Frame.State, so no state is passed in.
                frameMap3DViewModels.ForEach(i => { i.Update(); });
            }
            catch
            {
                // ignored
            }
        }

        public void Dispose()
        {
            // Unsubscribes before disposing the children so the frame's events stop reaching this
            // object.
            ArticulatedFrame.ConfigChanged -= OnConfigChanged;
            ArticulatedFrame.StateChanged -= OnStateChanged;

            frameMap3DViewModels.ForEach(i => { i.Dispose(); });
            frameMap3DViewModels.Clear();
        }
    }

    internal class FrameMap3DViewModel : IDisposable
    {
        private readonly Dispatcher dispatcher;
        private readonly LayerControl layer;
        private readonly RotationSequence rotationSequence;
        private ModelControlEx modelControlEx;
        private LayerControl referencePointsLayer;
        /// <summary>
        /// Reference-point visuals kept in the same order as Frame.ReferencePoints; Update matches
        /// them by position, not by Id.
        /// </summary>
        private readonly List<Visual3DFileModel> referencePoints;
        /// <summary>
        /// Set by Dispose and read by the load callback, which may finish after disposal.
        /// </summary>
        private bool isDisposed;

        protected static TimeSpan MaxAge = TimeSpan.FromSeconds(300);

        /// <summary>
        /// One shared 0.2 m GreenYellow sphere used as the default model for every reference-point
        /// visual.
        /// </summary>
        private static readonly ModelLevels DefaultReferencePointModel = ModelHelper.CreateSphereModel(Length.FromMetres(0.2), System.Windows.Media.Colors.GreenYellow);

        public FrameMap3DViewModel(LayerControl layer, Frame frame, RotationSequence rotationSequence)
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            this.layer = layer;

            Frame = frame;
            this.rotationSequence = rotationSequence;
            referencePoints = new List<Visual3DFileModel>();

            // Loading is asynchronous: the constructor returns before the model exists, and Update
            // returns early until modelControlEx is set.
            LoadModel(frame.State);
        }

        public Frame Frame { get; }

        private void LoadModel(FrameState initialState)
        {
            // The file read runs on a pool thread; dispatcher.Invoke then blocks that pool thread
            // until the control is created on the dispatcher's thread.
            Task.Run(() =>
            {
                try
                {
                    var modelFileName = Frame.Config.GraphicsConfig.Model3DFileName;
                    ModelLevels modelLevels = null;
                    if (!string.IsNullOrEmpty(modelFileName) && System.IO.File.Exists(modelFileName))
                        modelLevels = Lib3DDataCache.LoadModel(modelFileName, 1.0);
                    // With no file name, a missing file or a failed load, nothing is added, and
                    // Update keeps returning early, so the reference points are not drawn either.
                    if (modelLevels == null) return;
                    dispatcher.Invoke(() => {
                        modelControlEx = new ModelControlEx(layer, Frame.Name, modelLevels)
                        {
                            IsFollowable = true,
                            Object = Frame,
                            Id = Guid.NewGuid()
                        };
                        // If Dispose ran while the model was loading, the control is created but
                        // neither positioned nor added to the layer.
                        if (!isDisposed)
                        {
                            // Places the model at the state captured in the constructor before it
                            // becomes visible.
                            Update(initialState);
                            layer.AddEntity(modelControlEx);
                        }
                    });
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Failed to load rigid frame model. " + e.GetBaseException().Message);
                }
            });
        }

        public void Update()
        {
            Update(Frame.State);
        }

        private void Update(FrameState state)
        {
            // Also covers the time before LoadModel has created the control.
            if (modelControlEx == null || state == null || state == FrameState.Invalid) return;

            System.Windows.Media.Media3D.Matrix3D m1 = state.XRotation.R1();
            System.Windows.Media.Media3D.Matrix3D m2 = state.YRotation.R2();
            // The convergence in degrees is added to the Z angle, turning the heading from true
            // north into grid north of the working projection.
            var convergence = Geodetics.Geodesy.Instance.Working.MeridianConvergence(state.Geographic3D);
            System.Windows.Media.Media3D.Matrix3D m3 = (state.ZRotation + ElleVo.Common.Units.Angle.FromDegrees(convergence)).R3();
            System.Windows.Media.Media3D.Matrix3D totalRotation;

            // Matrix3D multiplies row vectors, so the leftmost factor is applied first: XYZ
            // applies X, then Y, then Z; YXZ applies Y, then X, then Z. Every other sequence
            // applies X, then Y, then Z.
            switch (rotationSequence)
            {
                case RotationSequence.XYZ:
                    totalRotation = m1 * m2 * m3;
                    break;
                case RotationSequence.YXZ:
                    totalRotation = m2 * m1 * m3;
                    break;
                default:
                    totalRotation = m1 * m2 * m3;
                    break;
            }

            modelControlEx?.UpdateTransformation(totalRotation, state.Geographic3D.ToProjected3D());

            // index walks Frame.ReferencePoints and the visual at the same position. Example:
            // three visuals and two points update the first two, and the loop below disposes the
            // third.
            var index = 0;
            foreach (var referencePoint in Frame.ReferencePoints)
            {
                if (referencePointsLayer == null)
                {
                    // The level is created once, on the first reference point, and is tied to the
                    // model control.
                    referencePointsLayer = layer.Map3D.AddLevel("RPs", modelControlEx, true, true);
                }
                // No visual exists yet at this position; a new one is positioned in its load
                // callback rather than immediately.
                if (referencePoints.Count == index)
                {
                    var model = new Visual3DFileModel(referencePointsLayer, null, referencePoint.Name) {
                        DefaultModel = DefaultReferencePointModel
                    };
                    // Uses the reference point's state at the time loading finishes, and leaves
                    // the default position when that state is unset or invalid.
                    model.OnLoadedCallback = () =>
                    {
                        if (referencePoint.State == null || !referencePoint.State.Geographic3D.IsValid)
                            return; // default or not set
                        model.Update(referencePoint.State.Geographic3D.ToProjected2D(), referencePoint.State.Geographic3D.Elevation.ToElevation(), ElleVo.Common.Units.Angle.Empty, null, null);
                    };
                    referencePoints.Add(model);
                }
                else if (referencePoint.State != null)
                {
                    referencePoints[index].Update(referencePoint.State.Geographic3D.ToProjected2D(), referencePoint.State.Geographic3D.Elevation.ToElevation(), ElleVo.Common.Units.Angle.Empty, null, null);
                }
                index++;
            }

            // Trims from the end, so visuals for points still present keep their positions in the
            // list.
            while (index < referencePoints.Count)
            {
                // remove extra points
                referencePoints[referencePoints.Count - 1].Dispose();
                referencePoints.RemoveAt(referencePoints.Count - 1);
            }
        }

        private void RemoveModel()
        {
            // Removal is queued on the dispatcher, so it can run after Dispose has returned.
            dispatcher.InvokeWithoutBlocking(() => { layer.RemoveEntity(modelControlEx); });
        }

        public void Dispose()
        {
            // Set first so an unfinished load does not add the model after disposal.
            isDisposed = true;
            referencePoints.ForEach(i => { i.Dispose(); });
            referencePoints.Clear();
            RemoveModel();
        }
    }
}
