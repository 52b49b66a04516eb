/*
 * Shows an articulated frame and its rigid frames on the group-layer map. ArticulatedFrame3DxMap
 * makes a child group layer for the articulated frame and one for each Frame, and rebuilds the
 * per-frame view models by Id on config changes. State events only mark it dirty. The map's own
 * Update call then queues a single refresh onto the dispatcher. Each FrameMap3DxViewModel adds a
 * model layer and one sphere layer per reference point, and the Helpers build the ModelPositioning
 * values that place them.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using ElleVo.MathEx;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using Angle = ElleVo.Common.Units.Angle;
using Length = ElleVo.Common.Units.Length;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    internal class ArticulatedFrame3DxMap : IUpdateable3DxMapItem, IDisposable
    {
        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Parent layer supplied by the caller; this map adds its own group layer under it and
        /// never disposes the parent.
        /// </summary>
        private readonly GroupLayer connectionsParentGroupLayer;
        private readonly GroupLayer articulatedFrameGroupLayer;
        private readonly Dispatcher dispatcher;
        private readonly List<FrameMap3DxViewModel> frameMap3DViewModels = new List<FrameMap3DxViewModel>();

        public ArticulatedFrame3DxMap(GroupLayer layer, ArticulatedFrame articulatedFrame)
        {
            this.connectionsParentGroupLayer = layer ?? throw new ArgumentNullException("layer");
            ArticulatedFrame = articulatedFrame ?? throw new ArgumentNullException("articulatedFrame");
            // Child group layer keyed by the articulated frame's Id; all frame layers go under it,
            // and Dispose disposes it.
            articulatedFrameGroupLayer = this.connectionsParentGroupLayer.AddChildGroupLayer(articulatedFrame.Id, articulatedFrame.Name);

            dispatcher = Dispatcher.CurrentDispatcher;

            // Builds the initial frame layers before subscribing, as in the LayerControl map.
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
                articulatedFrameGroupLayer.Name = ArticulatedFrame.Name;

                // Same Id join as the LayerControl map; pairs are listed first because the loop
                // changes frameMap3DViewModels.
                foreach (var (i, o) in ArticulatedFrame.Frames.FullOuterJoin(frameMap3DViewModels,
                    (Frame i, FrameMap3DxViewModel o) => i.Id == o.Frame.Id).ToList())
                {
                    switch (i)
                    {
                        case null:
                            // triggers a 3D remove op.
                            frameMap3DViewModels.Remove(o);
                            o.Dispose();
                            break;

                        case not null when o == null:
                            // Each new frame gets its own group layer, which its view model owns
                            // and disposes.
                            var gl = articulatedFrameGroupLayer.AddChildGroupLayer(i.Id, i.Name);
                            frameMap3DViewModels.Add(new FrameMap3DxViewModel(gl, i, ArticulatedFrame.Config.RealTimeConfig.RotationSequence));
                            break;

                        // The old view model disposes its group layer, so a new one with the same
                        // Id and current name is added for the replacement.
                        case not null:
                            frameMap3DViewModels.Remove(o);
                            o.Dispose();
                            var gl2 = articulatedFrameGroupLayer.AddChildGroupLayer(i.Id, i.Name);
                            frameMap3DViewModels.Add(new FrameMap3DxViewModel(gl2, i, ArticulatedFrame.Config.RealTimeConfig.RotationSequence));
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // sink
            }
        }

        /// <summary>
        /// Set from the event's thread and cleared in Update; several state events between Update
        /// calls lead to a single refresh.
        /// </summary>
        private bool isDirty;
        private void OnStateChanged(object sender, EventArgs e)
        {
            // No work here; the refresh happens in the next call to Update.
            isDirty = true;
        }

        private void HandleStateChanged()
        {
            try
            {
                frameMap3DViewModels.ForEach(i => { i.Update(); });
            }
            catch
            {
                // ignored
            }
        }

        public void Dispose()
        {
            ArticulatedFrame.ConfigChanged -= OnConfigChanged;
            ArticulatedFrame.StateChanged -= OnStateChanged;

            frameMap3DViewModels.ForEach(i => { i.Dispose(); });
            frameMap3DViewModels.Clear();

            // Disposed after the frame view models, which each dispose their own child group layer
            // first.
            articulatedFrameGroupLayer.Dispose();
        }

        /// <summary>
        /// Called from outside through IUpdateable3DxMapItem; does nothing unless a state event
        /// arrived since the last call.
        /// </summary>
        public void Update()
        {
            if (!isDirty)
                return;

            dispatcher.InvokeWithoutBlocking(HandleStateChanged);
            // Cleared after queuing, so the queued refresh reads whatever state is current when it
            // runs.
            isDirty = false;
        }
    }

    internal class FrameMap3DxViewModel : IDisposable
    {
        private readonly Dispatcher dispatcher;
        private readonly GroupLayer frameGroupLayer;
        private readonly RotationSequence rotationSequence;
        private DataLayer modelLayer;
        /// <summary>
        /// Sphere layers keyed by reference point Id, so Update can match them to the frame's
        /// points by Id.
        /// </summary>
        private readonly Dictionary<Guid, DataLayer> referencePoints;
        private bool isDisposed;

        protected static TimeSpan MaxAge = TimeSpan.FromSeconds(300);

        public FrameMap3DxViewModel(GroupLayer frameGroupLayer, Frame frame, RotationSequence rotationSequence)
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            this.frameGroupLayer = frameGroupLayer;

            Frame = frame;
            this.rotationSequence = rotationSequence;
            referencePoints = new Dictionary<Guid, DataLayer>();

            LoadModel(frame.State);
        }

        public Frame Frame { get; }

        private async Task LoadModel(FrameState initialState)
        {
            // Layer creation runs inside dispatcher.Invoke, so the pool thread only waits for the
            // dispatcher.
            Task.Run(() =>
            {
                try
                {
                    var modelFileName = Frame.Config.GraphicsConfig.Model3DFileName;
                    dispatcher.Invoke(() => {
                        if (!string.IsNullOrEmpty(modelFileName))
                        {
                            // Keyed by the frame's config Id and placed at the frame's current
                            // state; modelLayer stays null when no file name is set.
                            modelLayer = frameGroupLayer.AddModelChildLayer(Frame.Config.Id, 
                                Frame.Name + " Model", modelFileName, Helpers.GetPositioning(Frame, rotationSequence));
                        }

                        // create/update the reference points
                        {
                            foreach (var rp in Frame.ReferencePoints)
                            {
                                // Points without state are skipped here; Update adds them once
                                // they have state.
                                if (rp.State != null)
                                {
                                    var childLayer = MapLayersHelper.AddSpherePointChildLayer(rp.Id, frameGroupLayer,
                                        rp.Name, rp.State.GetPositioning(), Frame.Config.GraphicsConfig.Color);
                                    // A duplicate Id makes Dictionary.Add throw, which the catch
                                    // below logs, leaving the points after it unadded.
                                    referencePoints.Add(rp.Id, childLayer);
                                }
                            }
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

        /// <summary>
        /// The model layer is null when no model file is set; UpdateModelPositioning is then
        /// skipped.
        /// </summary>
        private void Update(FrameState state)
        {
            if (state == null || state == FrameState.Invalid) return;

            // update model
            modelLayer?.UpdateModelPositioning(Helpers.GetPositioning(Frame, rotationSequence));

            // Full outer join the frame RP update with the visual
            foreach (var (layerKey, rp) in referencePoints.Keys.Cast<Guid?>().FullOuterJoin(Frame.ReferencePoints, (Guid? s, ReferencePoint t) => s == t.Id))
            {
                // update existing
                if (layerKey != null && rp != null && rp.State != null)
                {
                    referencePoints[layerKey.Value].UpdateModelPositioning(rp.State.GetPositioning());
                }
                // missing
                if (layerKey == null && rp.State != null)
                {
                    var newRp = rp;
                    var childLayer = MapLayersHelper.AddSpherePointChildLayer(newRp.Id, frameGroupLayer, newRp.Name, newRp.State.GetPositioning(), Frame.Config.GraphicsConfig.Color);
                    referencePoints.Add(newRp.Id, childLayer);
                }
                //extra will need explicit removal
            }
        }

        private void RemoveModel()
        {
            // The model layer is disposed through the dispatcher queue, while the group layer
            // below is disposed at once.
            dispatcher.InvokeWithoutBlocking(() => { modelLayer?.Dispose(); });
        }

        public void Dispose()
        {
            isDisposed = true;
            referencePoints.ForEach(i => { i.Value.Dispose(); });
            referencePoints.Clear();
            RemoveModel();
            frameGroupLayer.Dispose();
        }
    }

    static class Helpers
    {
        public static ModelPositioning GetDefaultModelPositioning()
        {
            // Fallback for frames without a valid state: both points at the origin, 1.0 and three
            // zero angles.
            return new ModelPositioning(new Point3D(), new Point3D(), 1.0, 0d, 0d, 0d);
        }

        public static ModelPositioning GetPositioning(this ReferencePointState rp)
        {
            // Places the sphere at the point's geographic position and elevation, with no
            // rotation.
            return new ModelPositioning(rp.Geographic3D.ToPoint3D(rp.Geographic3D.Elevation), new Point3D(), 
                1.0, 0d, 0d, 0d);
        }

        public static ModelPositioning GetPositioning(this Frame frame, RotationSequence rotationSequence)
        {
            var state = frame.State;
            if (state == null || state == FrameState.Invalid)
                return GetDefaultModelPositioning();

            // Angles go in as degrees in the order negated Z, X, Y, without meridian convergence.
            // Example: Z 30°, X 2°, Y -1° gives -30, 2, -1.
            return new ModelPositioning(state.Geographic3D.ToProjected3D().ToPoint3D(), new Point3D(),
                1.0, -state.ZRotation.DecimalDegrees, state.XRotation.DecimalDegrees, state.YRotation.DecimalDegrees);
        }
    }
}
