/*
 * Manages, under one map layer, a child PipelineMapLayerViewModel for each pipeline whose line or
 * symbol graphics are visible. It listens to the service's add and remove events and to every
 * pipeline's Changed event. On each change it compares whether a child exists with whether one
 * should, and adds or removes one to match. Creation and removal are queued through
 * currentDispatcher at Background priority, so the child list can lag behind the event that
 * triggered it. Dispose unhooks all events and removes each pipeline's child.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelinesMapLayerViewModel : MapLayerViewModel
    {
        public const string SerializationName = "Pipelines";

        #region Constructors

        public PipelinesMapLayerViewModel(MapLayer mapLayer, IPipelineService pipelineService)
            : base(mapLayer)
        {
            // A null service fails here, before any subscription is attempted.
            if (pipelineService == null)
                throw new ArgumentNullException();

            this.PipelineService = pipelineService;

            foreach (var pipeline in pipelineService.Pipelines)
            {
                // Every pipeline is watched even while hidden, so making its graphics visible
                // later creates its layer.
                pipeline.Changed += this.OnPipelineChanged;
                this.AddPipelineLayer(pipeline);
            }

            this.PipelineService.PipelineAdded += this.OnPipelineAdded;
            this.PipelineService.PipelineRemoved += this.OnPipelineRemoved;
        }

        #endregion

        #region Properties

        private IPipelineService PipelineService { get; }

        private void OnPipelineAdded(object sender, EventArgs<Pipeline> e)
        {
            this.AddPipelineLayer(e.Value);
            e.Value.Changed += this.OnPipelineChanged;
        }

        private void OnPipelineRemoved(object sender, EventArgs<Pipeline> e)
        {
            // Unsubscribing first stops a later Changed event from re-adding the layer that is
            // being removed.
            e.Value.Changed -= OnPipelineChanged;
            this.RemovePipelineLayer(e.Value);
        }

        /// <summary>
        /// A layer is wanted when either the line or the symbol is visible. For example, line
        /// visible and symbol hidden keeps a layer, while both hidden means none.
        /// </summary>
        private bool ShouldLayerExist(Pipeline pipeline)
        {
            return pipeline.Graphics.LineConfig.IsVisible ||
                   pipeline.Graphics.SymbolConfig.IsVisible;
        }

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            Pipeline pl = sender as Pipeline;
            if (pl == null)
                return;

            // Existing children are found here by pipeline reference, whereas RemovePipelineLayer
            // matches on Id.
            var layers = mapLayerViewModels.OfType<PipelineMapLayerViewModel>();
            var s = layers.FirstOrDefault(l => l.Pipeline == pl);

            // Example: a child exists and both graphics have just been hidden, so it is removed
            // and the add check is skipped. With no child and the line now visible, one is added
            // instead.
            if (s != null && !ShouldLayerExist(pl))
            {
                this.RemovePipelineLayer(pl);
                return;
            }

            if (s == null && ShouldLayerExist(pl))
            {
                this.AddPipelineLayer(pl);
            }
        }

        private void AddPipelineLayer(Pipeline pipeline)
        {
            if (ShouldLayerExist(pipeline))
            {
                currentDispatcher.InvokeIfRequired(() =>
                {
                    // The child layer is created with the pipeline's name and Id, and
                    // RemovePipelineLayer later finds it by that Id.
                    MapLayer layer = CreateMapLayer(pipeline.Name, pipeline.Id);
                    layer.IsHitTestVisible = true;
                    this.AddMapLayerViewModel(new PipelineMapLayerViewModel(pipeline, layer));
                },
                DispatcherPriority.Background);

            }
        }

        private void RemovePipelineLayer(Pipeline pipeline)
        {
            // The search runs immediately, but the actual removal is queued on the dispatcher
            // below.
            MapLayerViewModel vm =
                mapLayerViewModels.FirstOrDefault(i => i.Id == pipeline.Id);

            if (vm != null)
            {
                currentDispatcher.InvokeIfRequired(() =>
                {
                    MapLayer.RemoveMapLayer(vm.MapLayer);
                    RemoveMapLayerViewModel(vm);
                },
                DispatcherPriority.Background);
            }
        }

        #endregion

        #region Public/Protected Functions

        public override XName XName
        {
            get { return SerializationName; }
        }

        public override void Dispose()
        {
            this.PipelineService.PipelineAdded -= this.OnPipelineAdded;
            this.PipelineService.PipelineRemoved -= this.OnPipelineRemoved;

            // Only pipelines still held by the service are walked; each one loses its Changed
            // handler and has its child removed.
            foreach (var pipeline in this.PipelineService.Pipelines)
            {
                pipeline.Changed -= this.OnPipelineChanged;
                this.RemovePipelineLayer(pipeline);
            }
            base.Dispose();
        }

        #endregion
    }
}
