/*
 * Keeps a map layer's frame visuals in step with an ArticulatedFrame: configuration changes add,
 * remove or update one FrameMapViewModel per frame, state changes re-render them all, and
 * projection changes queue a single layer render. Event handlers hand their work to a dispatcher
 * without blocking, and exceptions raised while handling are swallowed. Dispose detaches both
 * event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    sealed class MapViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// One visual per frame, matched to its model by Id.
        /// </summary>
        readonly List<FrameMapViewModel> frameVisuals;
        /// <summary>
        /// True while a layer render is queued; used to merge repeated requests.
        /// </summary>
        bool pending;



        public MapViewModel(ArticulatedFrame articulatedFrame, MapEntityLayer entityLayer, XElement configElement = null)
            : base(entityLayer)
        {
            ArticulatedFrame = articulatedFrame;

            frameVisuals = new List<FrameMapViewModel>(ArticulatedFrame.Frames.Select(i => new FrameMapViewModel(entityLayer, i)));

            articulatedFrame.ConfigChanged += OnConfigChanged;
            articulatedFrame.StateChanged += OnStateChanged;
        }



        public ArticulatedFrame ArticulatedFrame { get; }

        void OnConfigChanged(object sender, EventArgs e)
        {
            // Runs the update on currentDispatcher without waiting, so the raising thread is not
            // held up.
            currentDispatcher.InvokeWithoutBlocking(HandleConfigChanged);
        }

        void HandleConfigChanged()
        {
            try
            {
                entityLayer.LayerName = ArticulatedFrame.Name;

                // remove deleted frames, add new frames
                foreach (var (model, visual) in ArticulatedFrame.Frames.AsEnumerable().FullOuterJoin(frameVisuals, (i, o) => i.Id == o.Value.Id).ToList())
                {
                    // The joined pairs are copied with ToList before frameVisuals is changed in
                    // this loop; a null model means the frame was deleted, a null visual means it
                    // is new.
                    if (model is null)
                    {
                        frameVisuals.Remove(visual);
                        visual.Dispose();
                    }
                    else if (visual is null)
                    {
                        frameVisuals.Add(new FrameMapViewModel(entityLayer, model));
                    }
                    else
                    {
                        visual.UpdateConfig();
                        visual.Render();
                    }
                }
            }
            catch
            {
            }
        }

        void OnStateChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(HandleStateChanged);
        }

        void HandleStateChanged()
        {
            try
            {
                frameVisuals.ForEach(i => { i.Render(); });
            }
            catch
            {
            }
        }

        public override void HandleProjectionChanged()
        {
            InvokeRender();
        }

        void InvokeRender()
        {
            // While a render is queued, further requests are dropped: three projection changes
            // before the dispatcher runs produce one render.
            if (pending)
            {
                return;
            }

            pending = true;

            EntityLayer.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    entityLayer.Render();
                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally so a failing render does not block later ones.
                    pending = false;
                }
            });
        }



        public override void Dispose()
        {
            // Detaching before base disposal keeps the frame's events from calling into a disposed
            // layer.
            ArticulatedFrame.ConfigChanged -= OnConfigChanged;
            ArticulatedFrame.StateChanged -= OnStateChanged;

            base.Dispose();
        }



        static readonly TimeSpan layerHalfLife = TimeSpan.FromSeconds(30);
    }
}
